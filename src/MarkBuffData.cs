/*
 * Turn-limited mark data named "Mark". It carries no value, and keeps a card source name only
 * through SetCardSource.
 */
namespace Architecture {
    public class MarkBuffData : BuffData, ITurnDurationBuff {
        public int TurnDuration;
        private string _cardSourceName;

        public MarkBuffData(int turnDuration) {
            TurnDuration = turnDuration;
            name = "Mark";
        }

        public void ModifyDuration(int i) {
            // The change is signed, so a negative i shortens the mark.
            TurnDuration += i;
        }

        public int GetRemainingDuration() {
            return TurnDuration;
        }

        public void SetCardSource(string sourceName) {
            _cardSourceName = sourceName;
        }
    }
}
