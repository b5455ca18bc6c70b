/*
 * Status entries pair a reason text with the object that caused them, and StatusResolver gathers
 * them in a collection. IsBlocked is true when any entry is present, whatever its subtype, while
 * BlockedReasonsToString lists one line per BlockedStatus entry only.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Architecture
{
    public class StatusResolver : Collection<StatusObject>
    {
        public bool IsBlocked => Items.Count > 0;
        
        public string BlockedReasonsToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var blockedBy in Items.Where(e => e is BlockedStatus))
            {
                sb.AppendLine(blockedBy.Reason);
            }
                
            return sb.ToString();
        }
    }
    public class StatusObject
    {
        public string Reason;
        public object source;
        public StatusObject(string reason, object source)
        {
            Reason = reason;
            this.source = source;
        }
    }

    public class BlockedStatus: StatusObject
    {
        public BlockedStatus(string reason, object source) : base(reason, source)
        {
        }
    }
}
