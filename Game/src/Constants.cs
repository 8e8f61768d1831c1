/*
 * Holds shared tuning values, control names, difficulty strings and preference key names as public
 * static fields. They are not const or readonly, so any code can change them at runtime and every
 * reader sees the change. Only static members are declared, so no instance of the class is needed
 * to read them.
 */
using UnityEngine;

public class Constants : MonoBehaviour
{
    /// <summary>
    /// Read by FPS.Awake: while false, the frame counter object is switched off.
    /// </summary>
    public static bool DEBUG                = false;
    public static bool DEBUG_MODIFIERS      = false;
    public static bool PLAY_FOCUS_BEAT      = true;
    public static bool USING_OBTANO   = false;
    public static bool FORCE_EASY_MODE      = false;
    
    // walls
    public static float WALL_DIM_COLOR_F    = 0.45f;
    /// <summary>
    /// Static fields initialize in text order, so this gray uses WALL_DIM_COLOR_F = 0.45 for all
    /// three channels; the three-argument Color sets alpha to 1. Changing WALL_DIM_COLOR_F later
    /// does not update this color.
    /// </summary>
    public static Color WALL_DIM_COLOR      = new Color(WALL_DIM_COLOR_F, WALL_DIM_COLOR_F, WALL_DIM_COLOR_F);
    public static float WALL_TRANS_TIME     = 1.00f;
    public static float WALL_DIM_TIME       = 3.00f;
    
    // powerups
    public static int MODIFIER_TRIGGER      = 4;
    public static int MODIFIER_RESET        = 12;
    
    public static int DIM_TRIGGER           = 10;
    
    public static float POWERUP_TRIGGER     = 6;
    /// <summary>
    /// Three-argument constructor, so alpha is 1.
    /// </summary>
    public static Color POWERUP_COLOR       = new Color(0.45f, 0.66f, 1.00f);
    public static float POWERUP_VALUE       = 2;
    
    // directions
    public static float MAX_DIRECTION_X     = 2;
    public static float DIRECTION_X_CORRECTION = 0.05f;
    
    // timers
    public static float LEVEL_FADE_TIME     = 1.00f;
    
    // controls
    public static string PAUSE_KEY          = "Pause";
    /// <summary>
    /// These hold input names, not key codes; each must match the name the reading code looks up.
    /// </summary>
    public static string POWERUP_KEY        = "PowerShot";
    public static string POWERUP_KEY_P1     = "PowerShotP1";
    public static string POWERUP_KEY_P2     = "PowerShotP2";
    public static string SPEED_INCREASE_P1  = "SpeedIncreaseP1";
    public static string SPEED_INCREASE_P2  = "SpeedIncreaseP2";
    public static string TOGGLE_VIEW_KEY    = "ToggleView";
    public static string MENU_NAVIGATE_UP   = "MenuUp";
    public static string MENU_NAVIGATE_DOWN = "MenuDown";
    public static string MENU_SELECT        = "MenuSelect";
    public static string MENU_BACK          = "MenuBack";
    
    // difficulty
    public static string DIFF_EASY          = "diffEasy";
    public static string DIFF_MEDIUM        = "diffMedium";
    public static string DIFF_HARD          = "diffHard";
    public static string DIFF_INSANE        = "diffInsane";
    
    public static float DIFF_VALUE_EASY     = 0.10f;
    public static float DIFF_VALUE_MEDIUM   = 0.15f;
    public static float DIFF_VALUE_HARD     = 0.20f;
    public static float DIFF_VALUE_INSANE   = 0.25f;
    
    // preferences
    public static string KEY_NOT_FIRST_RUN          = "notFirstRun";
    
    /// <summary>
    /// One win key and one loss key for each of the four difficulties.
    /// </summary>
    public static string KEY_CPU_WINS_EASY          = "cpuWinsEasy";
    public static string KEY_CPU_LOSSES_EASY        = "cpuLossesEasy";
    public static string KEY_CPU_WINS_MEDIUM        = "cpuWinsMedium";
    public static string KEY_CPU_LOSSES_MEDIUM      = "cpuLossesMedium";
    public static string KEY_CPU_WINS_HARD          = "cpuWinsHard";
    public static string KEY_CPU_LOSSES_HARD        = "cpuLossesHard";
    public static string KEY_CPU_WINS_INSANE        = "cpuWinsInsane";
    public static string KEY_CPU_LOSSES_INSANE      = "cpuLossesInsane";
    
    public static string KEY_SPACEBAR_LABEL         = "shownSpacebarLabel";
    /// <summary>
    /// ButtonManager writes to PrefManager properties whose names match several of these settings
    /// keys.
    /// </summary>
    public static string KEY_DIFFICULTY             = "difficulty";
    public static string KEY_SOUND_ON               = "soundOn";
    public static string KEY_MATCH_LENGTH           = "matchLength";
    public static string KEY_MODIFIERS_ON           = "modifiersOn";
    public static string KEY_EFFECTS_ON             = "effectsOn";
    public static string KEY_CONTROLS_ARE_MOUSE     = "controlsAreMouse";
    public static string KEY_POWER_SHOT_MESSAGE     = "powerShotMessage";
}
