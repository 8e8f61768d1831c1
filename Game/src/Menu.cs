/*
 * Base for menu screens: holds the selection state (_currentBtns or _btns, plus _currentBtn), the
 * two button sounds, and public MenuSelect and MenuNavigate entry points. These move the selection
 * and call the virtual SetIndicatorPosition, HandleButtonClick and GoBack that subclasses fill in.
 * While visible, the menu is published as the static Instance, and with useObtaNo set, ObtaNo
 * devices are switched to menu control mode. When it becomes invisible, Instance is cleared and
 * those devices are switched to off screen.
 */
using ObtaNo;
using UnityEngine;
using ObtaNo.Util;

public class Menu : MonoBehaviour
{
    protected const int SWIPE_BIAS = 50;

    public AudioClip buttonSound;
    public AudioClip buttonAppearSound;
    public bool useObtaNo;

    protected UISprite[] _btns;
    protected UISprite[] _currentBtns;
    /// <summary>
    /// Starts at 1 because slot 0 of a subclass's array may be a non-button sprite, and
    /// up-navigation never goes below 1.
    /// </summary>
    protected int _currentBtn = 1;

    protected ObtaNo.Util.Point _startPoint;
    protected ObtaNo.Util.Point _endPoint;

    public static Menu Instance = null;

    virtual protected void Start()
    {
        
    }

    /// <summary>
    /// Unity calls this when a renderer on the object becomes visible to a camera; each handler's
    /// device is switched only if it is non-null and deviceIsSet is true.
    /// </summary>
    virtual protected void OnBecameVisible()
    {
        Instance = this;

        if (useObtaNo)
        {
            if (ObtaNoMessageHandler.BMHandler1.myDevice != null && ObtaNoMessageHandler.BMHandler1.deviceIsSet)
            {
                BMConnection.getInstance().SetControlMode(ObtaNoMessageHandler.BMHandler1.myDevice, ControlMode.MenuControls, string.Empty);
            }

            if (ObtaNoMessageHandler.BMHandler2.myDevice != null && ObtaNoMessageHandler.BMHandler2.deviceIsSet)
            {
                BMConnection.getInstance().SetControlMode(ObtaNoMessageHandler.BMHandler2.myDevice, ControlMode.MenuControls, string.Empty);
            }
        }
    }

    virtual protected void OnBecameInvisible()
    {
        Instance = null;

        if (useObtaNo)
        {
            if (ObtaNoMessageHandler.BMHandler1.myDevice != null && ObtaNoMessageHandler.BMHandler1.deviceIsSet)
            {
                BMConnection.getInstance().SetControlMode(ObtaNoMessageHandler.BMHandler1.myDevice, ControlMode.OffScreen, string.Empty);
            }

            if (ObtaNoMessageHandler.BMHandler2.myDevice != null && ObtaNoMessageHandler.BMHandler2.deviceIsSet)
            {
                BMConnection.getInstance().SetControlMode(ObtaNoMessageHandler.BMHandler2.myDevice, ControlMode.OffScreen, string.Empty);
            }
        }
    }

    virtual protected void SetIndicatorPosition(Vector3 pos)
    {

    }

    virtual protected void HandleButtonClick(UIButton sender)
    {

    }

    virtual protected void GoBack()
    {

    }

    protected void PlayButtonSelectSound()
    {
        // Needs an AudioSource on this GameObject; the select sound plays at 0.35 volume, the
        // appear sound at full volume.
        audio.PlayOneShot(buttonSound, 0.35f);
    }

    protected void PlayButtonAppearSound()
    {
        audio.PlayOneShot(buttonAppearSound);
    }

    /// <summary>
    /// Checks _currentBtns before _btns; the navigation methods below check them in the opposite
    /// order.
    /// </summary>
    public void MenuSelect()
    {
        if (_currentBtns != null)
        {
            HandleButtonClick(_currentBtns[_currentBtn] as UIButton);
            PlayButtonSelectSound();
        }
        else if (_btns != null)
        {
            HandleButtonClick(_btns[_currentBtn] as UIButton);
            PlayButtonSelectSound();
        }
    }

    /// <summary>
    /// Moves one slot down and stops at the last index, where nothing happens and no sound plays.
    /// </summary>
    public void MenuNavigateDown()
    {
        if (_btns != null)
        {
            if (_currentBtn < _btns.Length - 1)
            {
                _currentBtn++;
                SetIndicatorPosition(_btns[_currentBtn].position);
                PlayButtonAppearSound();
            }
        }
        else if (_currentBtns != null)
        {
            if (_currentBtn < _currentBtns.Length - 1)
            {
                _currentBtn++;
                SetIndicatorPosition(_currentBtns[_currentBtn].position);
                PlayButtonAppearSound();
            }
        }
    }

    /// <summary>
    /// Stops at 1, as CheckForInput does, so slot 0 is never selected.
    /// </summary>
    public void MenuNavigateUp()
    {
        if (_btns != null)
        {
            if (_currentBtn > 1)
            {
                _currentBtn--;
                SetIndicatorPosition(_btns[_currentBtn].position);
                PlayButtonAppearSound();
            }
        }
        else if (_currentBtns != null)
        {
            if (_currentBtn > 1)
            {
                _currentBtn--;
                SetIndicatorPosition(_currentBtns[_currentBtn].position);
                PlayButtonAppearSound();
            }
        }
    }

    public void MenuNavigateBack()
    {
        GoBack();
    }
}
