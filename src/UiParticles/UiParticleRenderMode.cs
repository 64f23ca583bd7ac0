/*
 * Two particle render modes, Billboard and StreachedBillboard, valued zero and one.
 */
namespace UiParticles {
	public enum UiParticleRenderMode {
		Billboard,
		StreachedBillboard,
	}
}
