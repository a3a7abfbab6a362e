using UnityEngine;
using UnityEngine.UI;
using SwissArmyKnife;

/// <summary>
/// Single pop-up with one button. Only one closing callback is kept, so opening again replaces the
/// pending one.
/// </summary>
public class AlertWindow : Singleton<AlertWindow>
{   
    ///<summary>Base for a stored closing method.</summary>
    private class AMethodStore
    {
        public virtual void Call()
        {        }
    }

    ///<summary>Store method which takes an argument.</summary>
    private class MethodStore<T> : AMethodStore
    {
        private System.Action<T> _action;
        private T _argument;

        public MethodStore(System.Action<T> action, T argument)
        {
            _action = action;
            _argument = argument;
        }

        public override void Call()
        {
            _action(_argument);
        }
    }

    public GameObject popup;
    public GameObject popupWin;

    public Text windowText;
    public Text buttonText;
    public Button button;

    private System.Action _closingAction;
    private AMethodStore _closingActionWithArgument;

    /// <summary>Opens window with parameter. Calls method when the user hits the OkButton.</summary>
    /// <param name="text">Text displayed by the window.</param>
    /// <param name="textButton">Text displayed in the OkButton.</param>
    /// <param name="onClose">Method to call when the OkButton is hit.</param>
    /// <param name="argument">Argument passed to the method.</param>
    public void Open<T>(string text, string textButton, System.Action<T> onClose, T argument)
    {
        // The plain callback is cleared because Close runs it in preference to the stored one.
        _closingAction = null;
        _closingActionWithArgument = new MethodStore<T>(onClose, argument);

        OpenPopup(text, textButton);
    }

    /// <summary>Opens window without parameter. Calls method when the user hits the OkButton.</summary>
    /// <param name="text">Text displayed by the window.</param>
    /// <param name="textButton">Text displayed in the OkButton.</param>
    /// <param name="onClose">Method to call when the OkButton is hit.</param>
    public void Open(string text, string textButton, System.Action onClose = null)
    {
        // A null onClose leaves Close with nothing to call.
        _closingAction = onClose;
        _closingActionWithArgument = null;

        OpenPopup(text, textButton);
    }

    private void OpenPopup(string text, string textButton)
    {
        windowText.text = text;
        buttonText.text = textButton;
        popup.SetActive(true);
    }

    public void OpenWinPopup()
    {
        popupWin.SetActive(true);
    }

    public void Close()
    {
        // The popup is hidden before the callback runs, so a callback that opens a new message
        // leaves it shown.
        popup.SetActive(false);
        if (_closingAction != null)
        {
            _closingAction();
        }
        else if (_closingActionWithArgument != null)
        {
            _closingActionWithArgument.Call();
        }
    }

    /// <summary>
    /// Takes object so it can be the argument of Open&lt;object&gt;. Values that are neither int
    /// nor string are ignored.
    /// </summary>
    public static void LoadLevel(object level)
    {
        if (level is int)
        {
            Application.LoadLevel((int)level);
        }
        else if (level is string)
        {
            Application.LoadLevel((string)level);
        }
    }
}
