/*
 * Swaps a button's sprite between on and off icons on each click, starting from initialState.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class ToggleButtonIcon : MonoBehaviour
{
    public Sprite onIcon;
    public Sprite offIcon;
    public bool initialState;
    private bool on;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            Click();
        });
        // Click is public, so calling it directly also flips the state and the icon.
        on = initialState;
        SetIcon();
    }

    public void Click()
    {
        on = !on;
        SetIcon();
    }

    private void SetIcon()
    {
        if (on)
            GetComponent<Image>().sprite = onIcon;
        else
            GetComponent<Image>().sprite = offIcon;
    }
}
