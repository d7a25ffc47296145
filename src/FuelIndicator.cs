/*
 * Shows the ship's fuel as an Image fill and labels the gauge at quarter marks of MaxFuel.
 * UpdateGauge must be called once before the fill starts updating.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FuelIndicator : MonoBehaviour
{
    public ShipController ShipController;
    public TMP_Text[] Indicators;

    private Image _image;
    private bool _isSet;

    public void UpdateGauge()
    {
        _image = GetComponent<Image>();

        // Labels 1 to 4 show a quarter, half, three quarters and all of MaxFuel; e.g. 200 gives
        // 50, 100, 150 and 200. Label 0 is left unchanged.
        Indicators[1].SetText($"{ShipController.MaxFuel / 4f}");
        Indicators[2].SetText($"{ShipController.MaxFuel / 2f}");
        Indicators[3].SetText($"{ShipController.MaxFuel / 4f * 3f}");
        Indicators[4].SetText($"{ShipController.MaxFuel}");
        
        _isSet = true;
    }

    private void Update()
    {
        if (!_isSet)
        {
            return;
        }

        _image.fillAmount = ShipController.Fuel / ShipController.MaxFuel;
    }
}
