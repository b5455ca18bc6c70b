/*
 * A plain data holder for a card's name and description, which are escaped later when the card is
 * posted.
 */
namespace Architecture
{
    public class TrelloCard
    {
        public string name;
        public string desc;

        public TrelloCard(string name, string desc)
        {
            this.name = name;
            this.desc = desc;
        }
    }
}
