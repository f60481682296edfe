namespace EcEniEngine
{
    /// <summary>
    /// Values of one sub item of an object (Info/SubItem), matched to the type's sub item by name.
    /// </summary>
    public class EcInfoOdSubItem
    {
        public EcInfoOdSubItem(EcInfoOdObjectInfo parent)
        {
            Parent = parent;
        }

        internal EcInfoOdObjectInfo Parent { get; private set; }

        public string Name { get; set; }
        public EcInfoOdObjectInfo Info { get; set; }
    }
}
