namespace EcCore
{
    public class EcTreeDevice
    {
        public uint UniqueId
        {
            get;
            set;
        }

        public override string ToString()
        {
            // With UniqueId 7 this yields "Device [7]".
            return ("Device [" +UniqueId + "]");
        }

        public virtual string ToTreeName()
        {
            // No separator or brackets, so id 7 gives "DEVICE7".
            return ("DEVICE" + UniqueId);
        }

        public virtual object Serialize()
        {
            // Returns null unless a derived type overrides it.
            return null;
        }

        /// <summary>
        /// Ignores its argument, null included, and changes nothing.
        /// </summary>
        public virtual void Deserialize(object data)
        {

        }

    }
}
