namespace NorriLix
{
    /// <summary>
    /// A push service (FirebasePush). It sets itself up when made, so Push needs nothing from it.
    /// </summary>
    public interface IPush
    {
    }
}
