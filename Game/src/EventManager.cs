/*
 * Acts as a central event hub: each game happening has its own delegate type, a static event and
 * an instance method that raises that event. Code that reacts subscribes to the static events
 * directly, while code that reports goes through Instance, which Awake sets. Each raising method
 * checks for null first, because raising an event with no subscribers would throw a
 * NullReferenceException. Handlers run synchronously inside the raising call, in the order they
 * were added.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Reporting code such as ButtonManager calls through this field, so calls made before Awake,
    /// or with no EventManager in the scene, throw.
    /// </summary>
    public static EventManager      Instance;
    
    // game state
    public delegate void GameStartHandler();
    /// <summary>
    /// The events are static, so handlers attach without an instance and stay attached, even after
    /// the EventManager object is destroyed, until they are removed.
    /// </summary>
    public static event GameStartHandler OnGameStart;
    
    /// <summary>
    /// Only end-of-game event with a payload: the int passes from GameEnded to each handler
    /// unchanged.
    /// </summary>
    public delegate void GameEndHandler(int winner);
    public static event GameEndHandler OnGameEnd;
    
    public delegate void HighlightPaddleHandler(GameObject paddle);
    public static event HighlightPaddleHandler OnHighlightPaddle;
    
    public delegate void Player1ScoredHandler();
    public static event Player1ScoredHandler OnPlayer1Scored;
    
    public delegate void Player2ScoredHandler();
    public static event Player2ScoredHandler OnPlayer2Scored;
    
    /// <summary>
    /// The goal display hands both objects over in one call.
    /// </summary>
    public delegate void DisplayGoalHandler(GameObject backWall, GameObject lights);
    public static event DisplayGoalHandler OnDisplayGoal;
    
    public delegate void WallCollisionHandler(GameObject wall);
    public static event WallCollisionHandler OnWallCollision;
    
    // modifiers
    public delegate void ModifierBigBalls();
    /// <summary>
    /// Modifier events set the ball, paddle and wall changes; the Reset events further down are
    /// what undo them.
    /// </summary>
    public static event ModifierBigBalls OnModifierBigBalls;
    
    public delegate void ModifierSmallBalls();
    public static event ModifierSmallBalls OnModifierSmallBalls;
    
    public delegate void ModifierBigPaddles();
    public static event ModifierBigPaddles OnModifierBigPaddles;
    
    public delegate void ModifierSmallPaddles();
    public static event ModifierSmallPaddles OnModifierSmallPaddles;
    
    public delegate void ModifierExpandWalls();
    public static event ModifierExpandWalls OnModifierExpandWalls;
    
    public delegate void ModifierContractWalls();
    public static event ModifierContractWalls OnModifierContractWalls;
    
    public delegate void ModifierOffsetWalls();
    public static event ModifierOffsetWalls OnModifierOffsetWalls;
    
    /// <summary>
    /// Reset counterparts to the modifier events above.
    /// </summary>
    public delegate void ModifierResetWalls();
    public static event ModifierResetWalls OnModifierResetWalls;
    
    public delegate void ModifierResetBalls();
    public static event ModifierResetBalls OnModifierResetBalls;
    
    public delegate void ModifierResetPaddles();
    public static event ModifierResetPaddles OnModifierResetPaddles;
    
    public delegate void DimLights();
    /// <summary>
    /// Dim and reset form a pair for the lighting.
    /// </summary>
    public static event DimLights OnDimLights;
    
    public delegate void ResetLights();
    public static event ResetLights OnResetLights;
    
    // powerups
    public delegate void UsePowerBar();
    /// <summary>
    /// Player one's power bar events; player two has a separate set below, so handlers subscribe to
    /// each player on its own.
    /// </summary>
    public static event UsePowerBar OnUsePowerBar;
    
    public delegate void TriggerPowerBar();
    public static event TriggerPowerBar OnTriggerPowerBar;
    
    public delegate void ResetPowerBar();
    public static event ResetPowerBar OnResetPowerBar;
    
    // powerups p2
    public delegate void UsePowerBarP2();
    /// <summary>
    /// Mirror of the power bar events above for player two.
    /// </summary>
    public static event UsePowerBarP2 OnUsePowerBarP2;
    
    public delegate void TriggerPowerBarP2();
    public static event TriggerPowerBarP2 OnTriggerPowerBarP2;
    
    public delegate void ResetPowerBarP2();
    public static event ResetPowerBarP2 OnResetPowerBarP2;
    
    // game ui
    public delegate void MenuEnabled();
    /// <summary>
    /// Raised by MenuIsVisible and MenuIsHidden for UI that tracks menu visibility.
    /// </summary>
    public static event MenuEnabled OnMenuEnabled;
    
    public delegate void MenuDisabled();
    public static event MenuDisabled OnMenuDisabled;
    
    // scene transitions
    public delegate void FadingOutLevel();
    /// <summary>
    /// ButtonManager.LoadLevel raises this before it adds the camera fade.
    /// </summary>
    public static event FadingOutLevel OnFadingOutLevel;
    
    // options
    public delegate void ImageEffectsChange();
    /// <summary>
    /// Raised after ButtonManager has stored the new EffectsOn value, so handlers can read the
    /// updated preference.
    /// </summary>
    public static event ImageEffectsChange OnImageEffectsChange;
    
    // bind our class instance to this object (since there will only ever be 1 of these)
    void Awake()
    {
        Instance = this;
    }
    
    public void GameStarted()
    {
        // If a handler throws, the handlers after it do not run and the exception reaches the
        // caller.
        if(OnGameStart != null)
        {
            OnGameStart();
        }
    }
    
    public void GameEnded(int winner)
    {
        if(OnGameEnd != null)
        {
            // Passes winner through unchanged.
            OnGameEnd(winner);
        }
    }
    
    public void HighlightPaddle(GameObject paddle)
    {
        if(OnHighlightPaddle != null)
        {
            OnHighlightPaddle(paddle);
        }
    }
    
    public void Player1Scored()
    {
        if(OnPlayer1Scored != null)
        {
            OnPlayer1Scored();
        }
    }
    
    public void Player2Scored()
    {
        if(OnPlayer2Scored != null)
        {
            OnPlayer2Scored();
        }
    }
    
    public void DisplayGoal(GameObject backWall, GameObject lights)
    {
        if(OnDisplayGoal != null)
        {
            // Both arguments pass to each handler as given.
            OnDisplayGoal(backWall, lights);
        }
    }
    
    public void WallCollision(GameObject wall)
    {
        if(OnWallCollision != null)
        {
            // Passes the struck wall to each handler.
            OnWallCollision(wall);
        }
    }
    
    /// <summary>
    /// Same guarded raise as above.
    /// </summary>
    public void BigBalls()
    {
        if(OnModifierBigBalls != null)
        {
            OnModifierBigBalls();
        }
    }
    
    public void SmallBalls()
    {
        if(OnModifierSmallBalls != null)
        {
            OnModifierSmallBalls();
        }
    }
    
    public void BigPaddles()
    {
        if(OnModifierBigPaddles != null)
        {
            OnModifierBigPaddles();
        }
    }
    
    public void SmallPaddles()
    {
        if(OnModifierSmallPaddles != null)
        {
            OnModifierSmallPaddles();
        }
    }
    
    public void ExpandWalls()
    {
        if(OnModifierExpandWalls != null)
        {
            OnModifierExpandWalls();
        }
    }
    
    public void ContractWalls()
    {
        if(OnModifierContractWalls != null)
        {
            OnModifierContractWalls();
        }
    }
    
    public void OffsetWalls()
    {
        if(OnModifierOffsetWalls != null)
        {
            OnModifierOffsetWalls();
        }
    }
    
    public void ResetBalls()
    {
        if(OnModifierResetBalls != null)
        {
            OnModifierResetBalls();
        }
    }
    
    public void ResetPaddles()
    {
        if(OnModifierResetPaddles != null)
        {
            OnModifierResetPaddles();
        }
    }
    
    public void ResetWalls()
    {
        if(OnModifierResetWalls != null)
        {
            OnModifierResetWalls();
        }
    }
    
    public void DimTheLights()
    {
        if(OnDimLights != null)
        {
            OnDimLights();
        }
    }
    
    public void ResetTheLights()
    {
        if(OnResetLights != null)
        {
            OnResetLights();
        }
    }
    
    public void SetUsePowerBar()
    {
        if(OnUsePowerBar != null)
        {
            OnUsePowerBar();
        }
    }
    
    /// <summary>
    /// Fires the player-one trigger event only.
    /// </summary>
    public void TriggerPowerBarAwesomeness()
    {
        if(OnTriggerPowerBar != null)
        {
            OnTriggerPowerBar();
        }
    }
    
    public void ResetPowerBarAwesomeness()
    {
        if(OnResetPowerBar != null)
        {
            OnResetPowerBar();
        }
    }
    
    public void SetUsePowerBarP2()
    {
        if(OnUsePowerBarP2 != null)
        {
            OnUsePowerBarP2();
        }
    }
    
    /// <summary>
    /// Player-two trigger; the player-one subscribers are not called.
    /// </summary>
    public void TriggerPowerBarAwesomenessP2()
    {
        if(OnTriggerPowerBarP2 != null)
        {
            OnTriggerPowerBarP2();
        }
    }
    
    public void ResetPowerBarAwesomenessP2()
    {
        if(OnResetPowerBarP2 != null)
        {
            OnResetPowerBarP2();
        }
    }
    
    public void MenuIsVisible()
    {
        if(OnMenuEnabled != null)
        {
            OnMenuEnabled();
        }
    }
    
    public void MenuIsHidden()
    {
        if(OnMenuDisabled != null)
        {
            OnMenuDisabled();
        }
    }
    
    /// <summary>
    /// Called from ButtonManager.LoadLevel at the start of every scene transition.
    /// </summary>
    public void LevelFadingOut()
    {
        if(OnFadingOutLevel != null)
        {
            OnFadingOutLevel();
        }
    }
    
    /// <summary>
    /// Called from both effects toggles in ButtonManager.
    /// </summary>
    public void ImageEffectsChanged()
    {
        if(OnImageEffectsChange != null)
        {
            OnImageEffectsChange();
        }
    }
}
