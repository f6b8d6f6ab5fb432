using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop tabs: each handler activates exactly one of the three canvases and hides the other two.
/// </summary>
public class ShopManager : MonoBehaviour
{
    [SerializeField] private GameObject coinShopCanvas;
    [SerializeField] private GameObject gemShopCanvas;
    [SerializeField] private GameObject fuelShopCanvas;
    [SerializeField] private Button coinButton;
    // Called when the Coin button is clicked
    public void OnCoinButtonClicked()
    {
        coinShopCanvas.SetActive(true);
        gemShopCanvas.SetActive(false);
        fuelShopCanvas.SetActive(false);
    }

    // Called when the Gem button is clicked
    public void OnGemButtonClicked()
    {
        coinShopCanvas.SetActive(false);
        gemShopCanvas.SetActive(true);
        fuelShopCanvas.SetActive(false);
    }

    // Called when the Fuel button is clicked
    public void OnFuelButtonClicked()
    {
        coinShopCanvas.SetActive(false);
        gemShopCanvas.SetActive(false);
        fuelShopCanvas.SetActive(true);
    }
}
