/*
 * Shows the tournament status bar: colors and background from a TournamentVisualData asset, the
 * current user's win tier and credit amount, and three user rows drawn through
 * TournamentUserViewManager. During a live tournament, callers apply visuals with
 * ApplyTournamentVisualData and refresh the numbers with UpdateVisualStatisitics. Once the
 * tournament ends, ShowNoTournament swaps in a podium layout that uses CompleteVisuals. The tier
 * math reads shared game data through GameProperties.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Events;
using Assets.Scripts.Helpers;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.MessengerPayloads;
using Assets.Scripts.ScriptableDataObjects;

namespace Assets.Scripts.Managers
{
    public class TournamentBarManager : MonoBehaviour
    {
        public Text TimeRemainingText;
        public Text TimeRemainingValueText;
        public Text WinsValueText;
        public Text PointsValueText;
        public Image MainBackground;
        public Image UserSlot1;
        public Image UserSlot2;
        public Image UserSlot3;
        /// <summary>
        /// Expected to hold three rows in top-to-bottom order; the sorting logic indexes 0 to 2 and
        /// pairs them with UserSlot1 to UserSlot3.
        /// </summary>
        public TournamentUserViewManager[] Users;
        /// <summary>
        /// Visual set that ShowNoTournament uses for the user rows and place sprites, while the
        /// background there still comes from the visual data passed in.
        /// </summary>
        public TournamentVisualData CompleteVisuals;

        public void ApplyTournamentVisualData(TournamentVisualData visualData)
        {
            UpdateBarVisual(visualData);
        }

        /// <summary>
        /// Only colors and the background sprite change here; text content is set by the other
        /// methods.
        /// </summary>
        private void UpdateBarVisual(TournamentVisualData visualData)
        {
            WinsValueText.color = visualData.Wins;
            PointsValueText.color = visualData.Credits;
            TimeRemainingValueText.color = visualData.Time;
            TimeRemainingText.color = visualData.TimeRemaining;
            MainBackground.sprite = visualData.MainBackground;
        }

        /// <summary>
        /// Refreshes the summary texts and then the three rows. The visual data passed here sets
        /// row colors and slot sprites but not the bar colors, which ApplyTournamentVisualData
        /// handles.
        /// </summary>
        public void UpdateVisualStatisitics(LiveTournamentData tournamentData, TournamentVisualData visualData)
        {
            UpdateTournamentVisualStats(tournamentData);
            SortUserVisualPositions(tournamentData, visualData);
        }

        private void UpdateTournamentVisualStats(LiveTournamentData tournamentData)
        {
            var tournament = GameProperties.Instance.GameData.Tournament;

            // Prize tiers are read in reverse of position: with a TournamentWinCount of 3,
            // position 1 gives index 2, position 2 gives index 1, and position 3 gives 0.
            int index = tournament.TournamentWinCount - 1 - (tournamentData.CurrentUser.Position - 1);
            // Any position at or past the win count is pinned to index 0, so with a count of 3,
            // positions 3, 5 or 10 all use the first entry of TournamentWinList.
            if (tournamentData.CurrentUser.Position - 1 >= tournament.TournamentWinCount - 1)
            {
                index = 0;
            }

            int position = tournamentData.CurrentUser.Position;
            // Caps the displayed position at the win count: with a count of 3, position 5 shows as
            // 3, while positions 1 to 3 are unchanged.
            if (position - 1 > tournament.TournamentWinCount - 1)
            {
                position = tournament.TournamentWinCount;
            }
            WinsValueText.text = Helpers.Helpers.GetNumberdText(position, true) + " WINS";

            // If the product has a fractional part, the long cast drops it before formatting.
            long winnedMoney = (long) (tournamentData.Prize * tournament.TournamentWinList[index]);
            PointsValueText.text = StringFormatHelper.FormatMoneyOverThreshold(winnedMoney) + " CREDITS";
        }

        /// <summary>
        /// Picks three neighboring users so the current user is always one of the rows and is
        /// highlighted. The leader shows itself and the next two, second place shows one above and
        /// one below, and anyone else shows the two above.
        /// </summary>
        private void SortUserVisualPositions(LiveTournamentData tournamentData, TournamentVisualData visualData)
        {
            var currentUser = tournamentData.CurrentUser;
            var first = tournamentData.GetUserByPosition(1);
            var second = tournamentData.GetUserByPosition(2);
            switch (currentUser.Position)
            {
                case 1:
                    Users[0].UpdateUser(currentUser, visualData, true);
                    first = tournamentData.GetUserByPosition(currentUser.Position + 1);
                    second = tournamentData.GetUserByPosition(currentUser.Position + 2);
                    Users[1].UpdateUser(first, visualData, false);
                    Users[2].UpdateUser(second, visualData, false);
                    UserSlot1.sprite = visualData.UserHighlight;                    
                    UserSlot2.sprite = visualData.User;
                    UserSlot3.sprite = visualData.User;                    
                    break;
                case 2:
                    Users[1].UpdateUser(currentUser, visualData, true);
                    first = tournamentData.GetUserByPosition(currentUser.Position - 1);
                    second = tournamentData.GetUserByPosition(currentUser.Position + 1);
                    Users[0].UpdateUser(first, visualData, false);
                    Users[2].UpdateUser(second, visualData, false);                    
                    UserSlot1.sprite = visualData.User;                    
                    UserSlot2.sprite = visualData.UserHighlight;
                    UserSlot3.sprite = visualData.User;
                    break;
                // Covers every position other than 1 and 2; for example, position 7 fills the rows
                // with positions 5, 6 and 7, and the last row is highlighted.
                default:
                    Users[2].UpdateUser(currentUser, visualData, true);
                    first = tournamentData.GetUserByPosition(currentUser.Position - 2);
                    second = tournamentData.GetUserByPosition(currentUser.Position - 1);
                    Users[0].UpdateUser(first, visualData, false);
                    Users[1].UpdateUser(second, visualData, false);
                    UserSlot1.sprite = visualData.User;
                    UserSlot2.sprite = visualData.User;
                    UserSlot3.sprite = visualData.UserHighlight;
                    break;
            }
        }

        /// <summary>
        /// Only restores the label text that ShowNoTournament replaces with its waiting text.
        /// </summary>
        public void ShowTournament()
        {
            TimeRemainingText.text = "TIME REMAINING";
        }

        /// <summary>
        /// Shows the finished state: a place summary instead of wins and credits, and the fixed top
        /// three with podium sprites and no highlighted row.
        /// </summary>
        public void ShowNoTournament(LiveTournamentData tournamentData, TournamentVisualData visualData)
        {
            WinsValueText.text = "YOU IN";
            PointsValueText.text = "# " + tournamentData.CurrentUser.Position + " PLACE";
            TimeRemainingValueText.text = "COMPLETE";
            TimeRemainingText.text = "WAITING";

            var first = tournamentData.GetUserByPosition(1);
            var second = tournamentData.GetUserByPosition(2);
            var third = tournamentData.GetUserByPosition(3);
            Users[0].UpdateUser(first, CompleteVisuals, false);
            Users[1].UpdateUser(second, CompleteVisuals, false);
            Users[2].UpdateUser(third, CompleteVisuals, false);
            UserSlot1.sprite = CompleteVisuals.FirstPlace;
            UserSlot2.sprite = CompleteVisuals.SecondPlace;
            UserSlot3.sprite = CompleteVisuals.ThirdPlace;
            MainBackground.sprite = visualData.MainBackground;
        }
    }
}
