/*
 * Picks one of two highscore views by the camera's aspect ratio, disables the other, and forwards
 * highscore update events to the chosen view. It subscribes in Start and unsubscribes in
 * OnDestroy.
 */
using System;
using Assets.Scripts.Events;
using UnityEngine;

namespace Assets.Scripts.Highscore
{
	public class HighscoreController : MonoBehaviour
	{
		public HighscoreView viewDefault;
		public HighscoreView view16by9;
		private HighscoreView[] views;
		private HighscoreView currentView;
		private float res16by9;
		private float resEpsilon = 0.01f;
		// Use this for initialization
		void Start()
		{
		    Events.Events.onHighscoreUpdate += this.HandleHighscoreUpdate;
			InitializeViews();
			
			res16by9 = 16.0f/9.0f;
		    // An aspect within 0.01 of 1.778 counts as 16:9. For example, 1920x1080 picks
		    // view16by9, while 16:10 (1.6) picks the default view.
		    if (Math.Abs(UnityEngine.Camera.main.aspect - res16by9) <= resEpsilon)
		    {
                SetView(view16by9);
            }
			else
            {
                SetView(viewDefault);
            }
		}

		void OnDestroy()
		{
		    Events.Events.onHighscoreUpdate -= this.HandleHighscoreUpdate;
		}

	    private void HandleHighscoreUpdate(double newValue)
	    {
	        this.currentView.UpdateValue(newValue);
	    }

		private void InitializeViews()
		{
			views = new HighscoreView[2];
			views[0] = viewDefault;
			views[1] = view16by9;
			
		}

		private void SetView(HighscoreView hsView)
		{
			currentView = hsView;
			currentView.Enable();

			foreach (HighscoreView view in views)
			{
				if (view != currentView)
				{
					view.Disable();
				}
			}
		}
	}
}
