/*
 * Fills one tournament row with the position after a leading '#', the formatted points and the
 * avatar sprite. It colors the row with either the highlight or the normal colors from the given
 * visual set.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Helpers;
using Assets.Scripts.JsonDataObjects;
using Assets.Scripts.ScriptableDataObjects;

namespace Assets.Scripts.Managers
{
    public class TournamentUserViewManager: MonoBehaviour
    {
        public Image Picture;
        public Text PositionValueText;
        public Text PointsText;
        public Text PointsValueText;        

        /// <summary>
        /// The points label takes the same color as the points value, so both switch together; the
        /// user argument is read directly, so it must not be null.
        /// </summary>
        public void UpdateUser(LiveTournamentUser user, TournamentVisualData visual, bool highlight)
        {
            PositionValueText.text = "#" + StringFormatHelper.FormatComma(user.Position);
            PointsValueText.text = StringFormatHelper.FormatMoneyOverThreshold(user.Points);

            if (highlight)
            {
                PositionValueText.color = visual.HighlightUsePosition;
                PointsValueText.color = visual.HighlightUsePoints;
                PointsText.color = visual.HighlightUsePoints;
            }
            else
            {
                PositionValueText.color = visual.UserPosition;
                PointsValueText.color = visual.UserPoints;
                PointsText.color = visual.UserPoints;
            }

            Picture.sprite = user.Picture;
        }
    }
}
