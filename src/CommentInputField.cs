/*
 * Enables the OK button once the text reaches 10 characters, stores the text in
 * Register._pupilComent and shows how many characters remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommentInputField : MonoBehaviour 
{
	const int MIN_CHARACTERS = 10;

	public int _levelIndex;
	public Button _okButton;
	public Text _characterLimitText;
	
	public void OnValueChanged(string text)
	{
		_okButton.interactable = text.Length >= MIN_CHARACTERS;
		Register._pupilComent = text;
			
		_characterLimitText.text = string.Empty + (GetComponent<InputField>().characterLimit - text.Length);
	}
	
}
