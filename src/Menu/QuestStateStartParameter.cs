/*
 * Quest dialogue input: the OK callback, the text, an optional portrait prefab, and flags for the
 * victory effect and the completion popup.
 */
using Common.Managers.States;
using System;
using UnityEngine;

namespace Menu
{
	public class QuestStateStartParameter : StartParameter
	{
		public Action onOkButton;

		public string dialogueText;

		public GameObject questGiverPortrait;

		public bool useEffect;

		public bool showPopup;
	}
}
