/*
 * Handles two keys on release each frame. Escape dismisses the dialog on screen through the dialog
 * manager, or queues a high-priority quit prompt when none is shown. Space stops the reels while
 * the bottom bar reports a spin, and otherwise starts one.
 */
using Assets.Dialogs.QuitGameDialog.Scripts;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
	public class HardwareInputManager : MonoBehaviour
	{
		public void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (DialogManager.Instance.IsDisplayingDialog())
				{
					DialogManager.Instance.OnHardwareBackDismissDialog();
				}
				else
				{
					DialogManager.Instance.ShowNewDialog(
						new QuitGameDialogPayload(DialogPriority.High));
				}
			}

			if (Input.GetKeyUp(KeyCode.Space))
			{
				if (GameManager.Instance.BottomBar.IsSpinning())
				{
					GameManager.Instance.BottomBar.OnStopButtonPress();
				}
				else
				{
					GameManager.Instance.BottomBar.OnSpinButtonClick();
				}
			}
		}
	}
}
