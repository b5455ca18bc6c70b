/*
 * Declares an internal buff contract with an integer remaining duration that can be changed by an
 * integer amount.
 */
namespace Architecture
{
    internal interface ITurnDurationBuff
    {
        int GetRemainingDuration();
        void ModifyDuration(int i);
    }
}
