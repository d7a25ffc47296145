/*
 * Maps the "Grapple" button to a three-way choice on the ForceMagnet: unlock if maglocked,
 * deactivate if its collider is enabled, otherwise activate. It swaps the UI grapple sprite to
 * match. An object tagged "UI" with a CoreReference must exist when Start runs, or the lookup
 * fails.
 */
using UnityEngine;

public class Grapple : MonoBehaviour
{
    public Color GrappleOffColour, GrappleOnColour;

    Rewired.Player _player;

    ForceMagnet _magnet;
    CoreReference _coreReference;

    // Start is called before the first frame update
    void Start()
    {
        _coreReference = GameObject.FindGameObjectWithTag("UI").GetComponent<CoreReference>();
        _player = Rewired.ReInput.players.SystemPlayer;
        _magnet = GetComponent<ForceMagnet>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_player.GetButtonDown("Grapple"))
        {
            // Maglocked is checked first, so a locked magnet is always unlocked rather than
            // deactivated.
            if (_magnet.Maglocked)
            {
                print("unlocked");
                _magnet.Unlock();
                _coreReference.GrappleButton.sprite = _coreReference.GrappleOff;
            }
            else if (!_magnet.Maglocked && _magnet.MagnetCollider.enabled)
            {
                print("deactivated");
                _magnet.Deactivate();
                _coreReference.GrappleButton.sprite = _coreReference.GrappleOff;
            }
            else
            {
                // This branch is reached only when the magnet isn't maglocked and its collider is
                // disabled.
                print("activated");
                _magnet.Activate();
                _coreReference.GrappleButton.sprite = _coreReference.GrappleOn;
            }
        }
    }
}
