/*
 * Fills the quest dialogue: rebinds OK to the given callback, sets the text and shows or hides the
 * completion popup. With a portrait, it spawns a portrait camera rig at the origin and puts the
 * portrait under the rig's first child; the rig is destroyed whenever the panel is disabled or
 * destroyed.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
	public class QuestStateConnector : UIConnector
	{
		public GameObject portraitCameraPrefab;

		public GameObject textObject;

		public GameObject questCompletePopup;

		public Transform questGiverHolder;

		public Button okButton;

		private GameObject portraitCamera;

		public Text dialogText;

		public void Init(QuestStateStartParameter startParam)
		{
			// Cleared first so that only this parameter's callback runs on OK.
			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(delegate
			{
				startParam.onOkButton();
			});
			dialogText.text = startParam.dialogueText;
			if (startParam.questGiverPortrait != null)
			{
				portraitCamera = Object.Instantiate(portraitCameraPrefab, Vector3.zero, Quaternion.identity);
				questGiverHolder = portraitCamera.transform.GetChild(0);
				Object.Instantiate(startParam.questGiverPortrait, questGiverHolder);
			}
			questCompletePopup.SetActive(startParam.showPopup);
		}

		private void OnDisable()
		{
			DestroyUtil.DestroyIfNotNull(portraitCamera);
		}

		private void OnDestroy()
		{
			DestroyUtil.DestroyIfNotNull(portraitCamera);
		}
	}
}
