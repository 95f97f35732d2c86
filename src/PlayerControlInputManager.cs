/*
 * Routes input-action callbacks either to the map navigator or to one of two PlayerControl
 * components. A single instance is kept in the static Instance field. Init must run after Globals
 * holds the players, so the cached PlayerControl references exist before any handler fires. Each
 * handler compares the InputIndex of the first entry in Globals.Players with the index that
 * handler checks: on a match, or when only one player exists, the action goes to the first
 * player's control, otherwise to the second's. Movement handlers send input to the Navigator while
 * GameManager is in the Map state.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerControlInputManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; other code reaches the manager through this field.
    /// </summary>
    public static PlayerControlInputManager Instance;
    PlayerControl P1Control;
    PlayerControl P2Control;
    /// <summary>
    /// A later manager destroys its whole GameObject, not only this component, so the first
    /// instance stays the only one.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if(Instance != this )
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must be called before any handler, since the handlers dereference P1Control and, with two
    /// players, P2Control. P2Control is fetched only when Globals.Players has more than one entry.
    /// </summary>
    public void Init()
    {
        // Any exception is caught and only logged, which can leave one or both references unset.
        try
        {

            P1Control = Globals.Player.GetComponent<PlayerControl>();
            if (Globals.Players.Count > 1)
            {
                P2Control = Globals.Player2.GetComponent<PlayerControl>();
            }
        }
        catch { Debug.LogError("Error in PlayerControlINputManager.Init"); }
    }

    /// <summary>
    /// Example: with two players and Players[0].InputIndex of 1, this handler's test for 0 fails,
    /// so its movement drives P2Control, while OnMoveWASD, which tests for 1, drives P1Control. In
    /// any state other than Map or Game the value is dropped.
    /// </summary>
    public void OnPlayerMove(InputValue value)
    {
        if (GameManager.Instance.State == GameManager.States.Map)
        {
            Navigator.Instance.Move(value);
        }
        else if (GameManager.Instance.State==GameManager.States.Game)
        {
            // With a single player the count test alone sends everything to P1Control, whatever
            // InputIndex holds.
            if (Globals.Players[0].InputIndex==0 || Globals.Players.Count==1)
            {
                P1Control.Move(value);

            }
            else if (Globals.Players.Count > 1)
            {
                P2Control.Move(value);
            }
        }
    }
    public void OnMoveWASD(InputValue value)
    {
        if (GameManager.Instance.State == GameManager.States.Map)
        {
            Navigator.Instance.Move(value);
        }
        else if (GameManager.Instance.State == GameManager.States.Game)
        {
            if (Globals.Players[0].InputIndex == 1 || Globals.Players.Count == 1)
            {
                P1Control.Move(value);

            }
            else if (Globals.Players.Count > 1)
            {
                P2Control.Move(value);
            }
        }
    }

    /// <summary>
    /// Uses the same index test as OnPlayerMove, so both handlers drive the same player.
    /// </summary>
    public void OnMoveCursor(InputValue value)
    {
        if (GameManager.Instance.State == GameManager.States.Map)
        {
            Navigator.Instance.Move(value);
        }
        else if (GameManager.Instance.State == GameManager.States.Game)
        {
            if (Globals.Players[0].InputIndex == 0 || Globals.Players.Count == 1)
            {
                P1Control.Move(value);

            }
            else if (Globals.Players.Count > 1)
            {
                P2Control.Move(value);
            }
        }
    }
    /// <summary>
    /// Has no Game-state check, so in every state except Map the value goes to a player control.
    /// </summary>
    public void OnMoveGamepad1(InputValue value)
    {
        if (GameManager.Instance.State == GameManager.States.Map)
        {
            Navigator.Instance.Move(value);
        }
        else if (Globals.Players[0].InputIndex == 2 || Globals.Players.Count == 1)
        {
            P1Control.Move(value);
        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.Move(value);
        }
    }
    public void OnMoveGamepad2(InputValue value)
    {
        // On the map screen movement goes to the navigator, as for the first gamepad.
        if (GameManager.Instance.State == GameManager.States.Map)
        {
            Navigator.Instance.Move(value);
        }
        else if (Globals.Players[0].InputIndex == 3 || Globals.Players.Count == 1)
        {
            P1Control.Move(value);
        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.Move(value);
        }
    }

    /// <summary>
    /// Fire handlers call DoSwitchFire with no value. This one and OnFireHoldP1J1 apply the same
    /// test for index 2 in any state.
    /// </summary>
    void OnFireHoldP1GamePad1()
    {
        if (Globals.Players[0].InputIndex == 2 || Globals.Players.Count == 1)
        {
            P1Control.DoSwitchFire();
        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.DoSwitchFire();
        }
    }
    /// <summary>
    /// The two keyboard fire handlers act only in the Game state, testing index 0 here and 1 in
    /// OnFireHoldP2K1.
    /// </summary>
    void OnFireHoldP1K1()
    {
        if (GameManager.Instance.State == GameManager.States.Game)
        {
            if (Globals.Players[0].InputIndex == 0 || Globals.Players.Count == 1)
            {
                P1Control.DoSwitchFire();

            }
            else if (Globals.Players.Count > 1)
            {
                P2Control.DoSwitchFire();
            }
        }
    }

    void OnFireHoldP2K1()
    {
        if (GameManager.Instance.State == GameManager.States.Game)
        {
            if (Globals.Players[0].InputIndex == 1 || Globals.Players.Count == 1)
            {
                P1Control.DoSwitchFire();

            }
            else if (Globals.Players.Count > 1)
            {
                P2Control.DoSwitchFire();
            }
        }
        
    }
    void OnFireHoldP1J1()
    {
        if (Globals.Players[0].InputIndex == 2 || Globals.Players.Count == 1)
        {
            P1Control.DoSwitchFire();
        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.DoSwitchFire();
        }
    }
    /// <summary>
    /// The trigger handlers ignore the value and call StartFassRolleRight or StartFassRolleLeft on
    /// the player chosen by the same index test: 0 here and in OnTriggerLeft, 2 in the J1 variants.
    /// </summary>
    void OnTriggerRight(InputValue value)
    {
        if (Globals.Players[0].InputIndex == 0 || Globals.Players.Count == 1)
        {
            P1Control.StartFassRolleRight();

        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.StartFassRolleRight();
        }
    }

    void OnTriggerLeft(InputValue value)
    {
        if (Globals.Players[0].InputIndex == 0 || Globals.Players.Count == 1)
        {
            P1Control.StartFassRolleLeft();

        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.StartFassRolleLeft();
        }
    }
    void OnTriggerRightJ1()
    {
        if (Globals.Players[0].InputIndex == 2 || Globals.Players.Count == 1)
        {
            P1Control.StartFassRolleRight();

        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.StartFassRolleRight();
        }
    }

    void OnTriggerLeftJ1()
    {
        if (Globals.Players[0].InputIndex == 2 || Globals.Players.Count == 1)
        {
            P1Control.StartFassRolleLeft();

        }
        else if (Globals.Players.Count > 1)
        {
            P2Control.StartFassRolleLeft();
        }
    }
        
}
