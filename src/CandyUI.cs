/*
 * Shows the player's candy count, the candy pieces as "pieces/max" text and a fill slider. It
 * redraws once in Start and again on every onUpdateCandy event, and it unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CandyUI : MonoBehaviour
{
    [SerializeField] private Text candyAmount = null;
    [SerializeField] private Text candyPieceAmount = null;
    [SerializeField] private Slider candyPieceSlider = null;
    
    void Start()
    {
        UpdateTextAmount();
        // The handler is removed in OnDestroy so that UserData does not call into a destroyed UI.
        UserData.Instance.onUpdateCandy += UpdateTextAmount;
    }

    private void OnDestroy()
    {
        UserData.Instance.onUpdateCandy -= UpdateTextAmount;
        
    }

    private void UpdateTextAmount()
    {
        candyAmount.text = $"{UserData.Instance.playerProfile.candy}";
        var pieceAmount = UserData.Instance.playerProfile.candyPiece;
        var maxPiece = UserData.Instance.maxPieceCandy;
        candyPieceAmount.text = $"{pieceAmount}/{maxPiece}";
        // The cast makes this float division: 3 pieces of 5 gives 0.6 rather than integer 0.
        candyPieceSlider.value = (float) pieceAmount / maxPiece;
    }
}
