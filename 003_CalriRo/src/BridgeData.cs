/*
 * Holds one record with an owner, a label, an id and a location, plus an available flag that
 * starts true; id and location default to -1.
 */
namespace CalriRo
{
    public class BridgeData
    {
        public string owner = "";
        public string label = "";
        public int id = -1;
        public int location = -1;
        public bool available = true;

        public BridgeData(string owner, string label, int id, int location)
        {
            this.owner = owner;
            this.label = label;
            this.id = id;
            this.location = location;
        }
    }
}
