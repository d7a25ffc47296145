using UnityEngine;

/// <summary>
/// Sets the magnet's emission colour and light colour to match a power state; either reference may
/// be left empty.
/// </summary>
public class MaglockIndicator : MonoBehaviour {
    /// <summary>
    /// A class that holds references to indicate the power state of a magnet. Set those fields up, and references cascade to each power state method.
    /// </summary>
    public Renderer MagnetRenderer;
    public Light    MagnetIndicatorLight;
    public Color    MagnetOnColour;
    public Color    MagnetLockedColour;
    public Color    MagnetOffColour;

    public void MagnetOn() {
        if (MagnetRenderer) {
            // Using .material creates a per-renderer material copy, so other magnets sharing it
            // keep their colour.
            MagnetRenderer.material.SetColor("_EmissionColor", MagnetOnColour);
        }

        if (MagnetIndicatorLight) {
            MagnetIndicatorLight.color = MagnetOnColour;
        }
    }

    public void MagnetLocked() {
        if (MagnetRenderer) {
            MagnetRenderer.material.SetColor("_EmissionColor", MagnetLockedColour);
        }

        if (MagnetIndicatorLight) {
            MagnetIndicatorLight.color = MagnetLockedColour;
        }
    }

    public void MagnetOff() {
        if (MagnetRenderer) {
            MagnetRenderer.material.SetColor("_EmissionColor", MagnetOffColour);
        }

        if (MagnetIndicatorLight) {
            MagnetIndicatorLight.color = MagnetOffColour;
        }
    }
}
