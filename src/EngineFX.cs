/*
 * Drives a ship's thruster particles by setting each system's start speed to a configured value or
 * to zero. Each frame it sorts the ship's local velocity into one of eight compass directions. For
 * the player it maps held Rewired buttons to the turn, front and rear thrusters. When FCSOn is
 * set, it then sets the thrusters that match the drift direction. ResetThrusters zeros every
 * group.
 */
using UnityEngine;
using Rewired;

public class EngineFX : MonoBehaviour
{
    public bool IsPlayer;
    public bool FCSOn;
    public bool CanFire = true;
    /// <summary>
    /// These become the particle start speed of a thruster group while that group is active.
    /// </summary>
    public float RearThrusterSpeed, FrontThrusterSpeed, TurnThrusterSpeed;
    public ParticleSystem[] FrontThrusters, RearThrusters, TurnPortThrusters, TurnStarboardThrusters, StrafePortThrusters, StrafeStarboardThrusters;
    /// <summary>
    /// The order matters: values 0 to 7 step 45° counter-clockwise from Right, which is the index
    /// GetCardinalDirection computes. Reordering the values would change which thrusters fire.
    /// </summary>
    public enum compassDir { Right, UpRight, Up, UpLeft, Left, DownLeft, Down, DownRight, };

    public compassDir Direction;

    private Player _player;
    private Rigidbody _rb;
    
    private void Start()
    {
        // Input is read from Rewired's system player rather than from a numbered player.
        _player = ReInput.players.SystemPlayer;
        _rb = GetComponent<Rigidbody>();
    }

    private void Update()
     {
         // Returning here leaves every particle system at its last speed; ResetThrusters is what
         // zeros them.
         if (!CanFire)
         {
             return;
         }

         // Converting world velocity into the ship's own axes makes the direction relative to its
         // heading, not to the world.
         Vector3 velocity = _rb.velocity;
         var localVelocity = transform.InverseTransformDirection(velocity);
         
         // Get cardinal direction of the ship, based on its velocity
         GetCardinalDirection(localVelocity);
         
         // FX are relative to player movement.
         if (IsPlayer)
         {
             // Each button pair works the same way: a held button sets the group's speed and a
             // released one sets it to zero, every frame.
             if (_player.GetButton("TurnLeft"))
             {
                 ToggleThrusterFX(TurnPortThrusters, TurnThrusterSpeed);
             }
             else
             {
                 ToggleThrusterFX(TurnPortThrusters, 0);
             }
             
             if (_player.GetButton("TurnRight"))
             {
                 ToggleThrusterFX(TurnStarboardThrusters, TurnThrusterSpeed);
             }
             else
             {
                 ToggleThrusterFX(TurnStarboardThrusters, 0);
             }

             if (_player.GetButton("ThrustForward"))
             {
                 ToggleThrusterFX(RearThrusters, RearThrusterSpeed);
             }
             else
             {
                 ToggleThrusterFX(RearThrusters, 0);
             }

             if (_player.GetButton("ThrustBackward"))
             {
                 ToggleThrusterFX(FrontThrusters, FrontThrusterSpeed);
             }
             else
             {
                 ToggleThrusterFX(FrontThrusters, 0);
             }
         }

         // FX are relative to the ships velocity
         if (FCSOn)
         {
             // This block runs after the player block, so it can overwrite a zero just set. For
             // example, drifting forward with ThrustBackward released still gives FrontThrusters
             // FrontThrusterSpeed. Groups a case does not name keep the speed they last had.
             switch (Direction)
             {
                 case compassDir.Up:
                     ToggleThrusterFX(FrontThrusters, FrontThrusterSpeed);
                     break;
                 case compassDir.Right:
                     ToggleThrusterFX(StrafePortThrusters, TurnThrusterSpeed);
                     break;
                 case compassDir.Down:
                     ToggleThrusterFX(RearThrusters, RearThrusterSpeed);
                     break;
                 case compassDir.Left:
                     ToggleThrusterFX(StrafeStarboardThrusters, TurnThrusterSpeed);
                     break;
                 case compassDir.UpLeft:
                     ToggleThrusterFX(FrontThrusters, FrontThrusterSpeed);
                     ToggleThrusterFX(StrafeStarboardThrusters, TurnThrusterSpeed);
                     break;
                 case compassDir.UpRight:
                     ToggleThrusterFX(FrontThrusters, FrontThrusterSpeed);
                     ToggleThrusterFX(StrafePortThrusters, TurnThrusterSpeed);
                     break;
                 case compassDir.DownLeft:
                     ToggleThrusterFX(RearThrusters, RearThrusterSpeed);
                     ToggleThrusterFX(StrafeStarboardThrusters, TurnThrusterSpeed);
                     break;
                 case compassDir.DownRight:
                     ToggleThrusterFX(RearThrusters, RearThrusterSpeed);
                     ToggleThrusterFX(StrafePortThrusters, TurnThrusterSpeed);
                     break;
             }
         }
     }
     
     
     /// <summary>
     /// Assigning through the local copy of the main module still changes the particle system,
     /// because Unity's module structs act as proxies to it.
     /// </summary>
     private void ToggleThrusterFX(ParticleSystem[] thrusters, float speed)
     {
         for (var i = 0; i < thrusters.Length; i++)
         {
             var main = thrusters[i].main;
             main.startSpeed = speed;
         }
     }
 
     public void ResetThrusters()
     {
         ToggleThrusterFX(TurnPortThrusters, 0);
         ToggleThrusterFX(TurnStarboardThrusters, 0);
         ToggleThrusterFX(RearThrusters, 0);
         ToggleThrusterFX(FrontThrusters, 0);
         ToggleThrusterFX(StrafePortThrusters, 0);
         ToggleThrusterFX(StrafeStarboardThrusters, 0);
     }

     #region Helpers
     // Will return the closest cardinal direction. Adapted from https://stackoverflow.com/questions/2676719/calculating-the-angle-between-the-line-defined-by-two-points/2678222#2678222
     private void GetCardinalDirection(Vector3 vector)
     {
         // Atan2(z, x) measures the angle from local right toward local forward. At zero velocity
         // it returns 0, so the direction comes out as Right.
         float angle = Mathf.Atan2(vector.z, vector.x);
         // Eight sectors of 2π/8 each. The +8 keeps the rounded value non-negative for negative
         // angles, because % on a negative int stays negative. Forward motion: π/2 gives 2 + 8 =
         // 10, and 10 % 8 = 2 (Up). Backward motion: −π/2 gives 6 (Down). Leftward motion: π gives
         // 12 % 8 = 4 (Left).
         int closest = Mathf.RoundToInt(8 * angle / (2 * Mathf.PI) + 8) % 8;
         Direction = (compassDir)closest;
     }
     #endregion
}
