/*
 * Adds a signed amount to the user's credits and refreshes the bet selector at the current bet
 * index; zero does nothing.
 */
using UnityEngine;
using Assets.Scripts.Infra;

namespace Assets.Scripts.Managers
{
	public class MoneySyncManager : GenericSingleton<MoneySyncManager> 
	{
		public void AddBalance(long amount)
		{
			if (amount == 0) 
			{
				return;
			}

			UserDataManager.Instance.User.Credits += amount;
			GameManager.Instance.BottomBar.BetSelector.UpdateBetView(UserDataManager.Instance.CurrentBetIndex);
		}
	}
}
