namespace Pelnolia.S7System.S7Code.Graphical {

    /// <summary>
    ///     The kind of a box connector.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ConnectorTypeEnum {

        BinaryIn0,

        BinaryIn1,

        BinaryInOut,

        WordIn0,

        WordIn1,

        DwordIn0,

        DwordIn1,
    }
}
