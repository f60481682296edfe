using System;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPManagement.OnlineManagement
{
    /// <summary>
    /// Representing a selectable Online Port Type 
    /// </summary>
    public class VPOnlineManagerPortType{
        /// <summary>
        /// Caption of the Port Type
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// EVPPort Type
        /// </summary>
        public EVPPortTypes Type { get; set; }
        /// <summary>
        /// returns Caption
        /// </summary>
        /// <returns></returns>
        public override string  ToString(){
            // The caption is what list controls display for this port type; a null caption shows
            // as empty.
            return Caption;
        }
    }
}
