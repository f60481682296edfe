namespace Pelnolia.VPSystem.VPManagement {
    /// <summary>
    /// Carries the pair of names for a rename. OldName is fixed at construction, while NewName
    /// stays writable so a receiver can change the name that is finally used.
    /// </summary>
    public class VPCpu300NameChangedArgs : IVPCpu300NameChangedArgs {
        /// <summary>
        /// 생성자입니다.
        /// </summary>
        /// <param name="oldName">이전 이름입니다.</param>
        /// <param name="newName">새로운 이름입니다.</param>
        public VPCpu300NameChangedArgs(string oldName, string newName) {
            // No null or equality check is made. Both names may be null or identical.
            OldName = oldName;
            NewName = newName;
        }

        /// <summary>
        /// 인터페이스를 통해 교체되는 old 명칭입니다.
        /// </summary>
        public string OldName { get; private set; }

        /// <summary>
        /// 인터페이스를 통해 교체되는 new 명칭입니다.
        /// </summary>
        public string NewName { get; set; }
    }
}
