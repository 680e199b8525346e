/*
 * Requests the "LevelupDialog" prefab with the level reached and the bonus. Unlike every other
 * payload here, its last base flag is false.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.LevelupDialog.Scripts
{


    public class LevelupOpenDialogPayload : BaseOpenDialogPayload
    {

        public LevelupOpenDialogPayload(DialogPriority priority, int level, int bonus)
            : base("LevelupDialog", priority, false, true, false)
        {
            Level = level;
            Bonus = bonus;
        }

        public int Level { get; private set; }

        public int Bonus { get; private set; }

    }
}
