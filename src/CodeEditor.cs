using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the command list in the same order as the code panel's children, with an empty slot
/// showing where a dragged block would land.
/// </summary>
public class CodeEditor : SwissArmyKnife.Singleton<CodeEditor>
{
	
	public GameObject _emptySlot;
	
	public RectTransform _codingPanel;
	public RectTransform _codingParent;
	
	List<CodeCommand> _commands;
	
	/// <summary>
	/// Sibling index of the empty slot among all children; fixed children before and after the code
	/// are split around it once in Awake.
	/// </summary>
	int _emptySlotIndexInAllChildren = -1;
	
	List<Transform> _childrenBeforeCode;
	List<Transform> _childrenAfterCode;
	List<Transform> _childrenInRightOrder;
	
	public List<CodeCommand> Commands
	{
		get { return _commands; }
		set
		{
			_commands = value;

			foreach (CodeCommand command in _commands)
			{
				command.transform.SetParent(_codingParent);
				command.transform.localScale = Vector3.one;
			}

			// The children that follow the code go back after the commands
			foreach (Transform child in _childrenAfterCode)
			{
				// Detaching and reattaching puts the child last among its siblings, so the fixed
				// trailing children end up after the commands.
				child.SetParent(null);
				child.SetParent(_codingParent);
			}
		}
	}

	private void Awake()
	{
		_emptySlot.SetActive(false);

		_commands = new List<CodeCommand>();
		_emptySlotIndexInAllChildren = -1;
		
		_childrenBeforeCode = new List<Transform>();
		_childrenAfterCode = new List<Transform>();
		
		for (int iChild = 0; iChild < _codingParent.transform.childCount; iChild++)
		{
			Transform currentChild = _codingParent.transform.GetChild(iChild);
			
			if (currentChild == _emptySlot.transform)
			{
				_emptySlotIndexInAllChildren = iChild;
			}
			else if (_emptySlotIndexInAllChildren == -1)
			{
				_childrenBeforeCode.Add(currentChild);
			}
			else
			{
				_childrenAfterCode.Add(currentChild);
			}
		}
	}
	
	public void OnPickedUp(CodeCommand command)
	{
		if (command.MyCommandState == CommandState.InProgram)
		{
			int codeCommandIndex = _commands.IndexOf(command);
			_commands.RemoveAt(codeCommandIndex);
		}
	}
	
	public void OnDraggedAround(CodeCommand command)
	{
		//Move the sibling index of the empty slot to where the mouse is if we are inside the code panel
		if (IsInsidePanel(command.GetComponent<RectTransform>()))
		{
			//We only sort the order of the empty slot and the commands. Not the menu buttons.
			//Let's find out where it needs to be by finding where to insert it sort of
			int index = 0;
			// Commands are laid out top to bottom, so the slot goes before the first command lying
			// below the mouse.
			while (index < _commands.Count && _commands[index].transform.position.y > command.transform.position.y)
			{
				index++;
			}

			//Update the children to the correct order
			_childrenInRightOrder = new List<Transform>(_childrenBeforeCode);
			
			for (int i = 0; i <= _commands.Count; i++)
			{
				if (i == index)
					_childrenInRightOrder.Add(_emptySlot.transform);
				
				if (i < _commands.Count)
					_childrenInRightOrder.Add(_commands[i].transform);
			}
			
			for (int i = 0; i < _childrenAfterCode.Count; i++)
			{
				_childrenInRightOrder.Add(_childrenAfterCode[i]);
			}
			
			for (int iChild = 0; iChild < _childrenInRightOrder.Count; iChild++)
			{
				var childInRightOrder = _childrenInRightOrder[iChild];
					
				if (childInRightOrder.parent == _codingParent)
				{
					childInRightOrder.SetParent(null);
					childInRightOrder.SetParent(_codingParent);
				}
			}
			
			_emptySlotIndexInAllChildren = index + _childrenBeforeCode.Count;
			
			//Show
			_emptySlot.SetActive(true);
		}
		else
		{
			//Hide
			_emptySlot.SetActive(false);
		}
	}
	
	public bool OnDropped(CodeCommand command)
	{
		bool isInsidePanel = IsInsidePanel(command.GetComponent<RectTransform>());
		
		//Only add to code if dropped inside the panel
		if (isInsidePanel)
		{
			_emptySlot.SetActive(false);
			
			// Relies on a list built by an earlier OnDraggedAround inside the panel; the dragged
			// block takes the empty slot's place.
			_childrenInRightOrder[_emptySlotIndexInAllChildren] = command.transform;

			for (int iChild = 0; iChild < _childrenInRightOrder.Count; iChild++)
			{
				Transform currentChild = _childrenInRightOrder[iChild];
				currentChild.SetParent(null);
				currentChild.SetParent(_codingParent);
			}			

			// Converts the index among all children back into an index in the command list.
			_commands.Insert(_emptySlotIndexInAllChildren - _childrenBeforeCode.Count, command);
		}
		
		return isInsidePanel;
	}
	
	bool IsInsidePanel(RectTransform draggedThing)
	{
		return RectTransformUtility.RectangleContainsScreenPoint(_codingPanel, draggedThing.transform.position, null);
	}
}
