namespace Pelnolia.S7System.S7Code.Graphical {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    public enum GroupTypeEnum {
        
        BITLOGIK_EINGANG,
        
        BITLOGIK_NEGATION,
        
        BITLOGIK_FLANKE_NEGATIV,
        
        BITLOGIK_FLANKE_POSITIV,
        
        BITLOGIK_KONNEKTOR,
        
        BITLOGIK_ODER,
        
        BITLOGIK_RUECKSETZEN,
        
        BITLOGIK_RUECKSETZEN_SETZEN,
        
        BITLOGIK_SAVE,
        
        BITLOGIK_SETZEN,
        
        BITLOGIK_SETZEN_RUECKSETZEN,
        
        BITLOGIK_SIGNALFLANKE_NEGATIV,
        
        BITLOGIK_SIGNALFLANKE_POSITIV,
        
        BITLOGIK_UND,
        
        BITLOGIK_XOR,
        
        BITLOGIK_ZUWEISUNG,
        
        BITLOGIK_OPEN_CONTACT,
        
        BITLOGIK_CLOSE_CONTACT,
        
        DB_AUF,
        
        FESTPUNKT_ADD_D,
        
        FESTPUNKT_ADD_I,
        
        FESTPUNKT_DIV_D,
        
        FESTPUNKT_DIV_I,
        
        FESTPUNKT_MOD,
        
        FESTPUNKT_MUL_D,
        
        FESTPUNKT_MUL_I,
        
        FESTPUNKT_SUB_D,
        
        FESTPUNKT_SUB_I,
        
        GLEITPUNKT_ABS,
        
        GLEITPUNKT_ACOS,
        
        GLEITPUNKT_ADD,
        
        GLEITPUNKT_ASIN,
        
        GLEITPUNKT_ATAN,
        
        GLEITPUNKT_COS,
        
        GLEITPUNKT_DIV,
        
        GLEITPUNKT_EXP,
        
        GLEITPUNKT_LN,
        
        GLEITPUNKT_MUL,
        
        GLEITPUNKT_SIN,
        
        GLEITPUNKT_SQR,
        
        GLEITPUNKT_SQRT,
        
        GLEITPUNKT_SUB,
        
        GLEITPUNKT_TAN,
        
        PROGRAMSTEUERUNG_BEB,
        
        PROGRAMSTEUERUNG_CALL,
        
        PROGRAMSTEUERUNG_CALL_LOKALDATEN_MERKER,
        
        PROGRAMSTEUERUNG_CALL_MOTION_CONTROL,
        
        PROGRAMSTEUERUNG_MCR_ANFANG,
        
        PROGRAMSTEUERUNG_MCR_AUS,
        
        PROGRAMSTEUERUNG_MCR_EIN,
        
        PROGRAMSTEUERUNG_MCR_ENDE,
        
        PROGRAMSTEUERUNG_UC_CC_CALL,
        
        SCHIEBEN_DOPPELWORT_LINKS,
        
        SCHIEBEN_DOPPELWORT_RECHTS,
        
        SCHIEBEN_INTEGER16_RECHTS,
        
        SCHIEBEN_INTEGER32_RECHTS,
        
        SCHIEBEN_ROTIEREN_DOPPELWORT_LINKS,
        
        SCHIEBEN_ROTIEREN_DOPPELWORT_RECHTS,
        
        SCHIEBEN_WORT_LINKS,
        
        SCHIEBEN_WORT_RECHTS,
        
        SPRUNG_LABEL,
        
        SPRUNG_SPRINGE,
        
        SPRUNG_SPRINGE_NICHT,
        
        STATUSBITS_BIE_REGISTER,
        
        STATUSBITS_ERGEBNISBIT,
        
        STATUSBITS_ERGEBNISBIT_GROESSER,
        
        STATUSBITS_ERGEBNISBIT_GROESSER_GLEICH,
        
        STATUSBITS_ERGEBNISBIT_KLEINER,
        
        STATUSBITS_ERGEBNISBIT_KLEINER_GLEICH,
        
        STATUSBITS_ERGEBNISBIT_UNGLEICH,
        
        STATUSBITS_UEBERLAUF,
        
        STATUSBITS_UEBERLAUF_GESPEICHERT,
        
        STATUSBITS_UNGUELTIGE_OPERATION,
        
        TIMER_AUSSCHALTVERZOEGERUNG,
        
        TIMER_EINSCHALTVERZOEGERUNG,
        
        TIMER_EINSCHALTVERZOEGERUNG_SPEICHERND,
        
        TIMER_IMPULS,
        
        TIMER_IMPULS_VERLAENGERT,
        
        TIMER_PARAMETRIEREN_AUSSCHALTVERZOEGERUNG,
        
        TIMER_PARAMETRIEREN_EINSCHALTVERZOEGERUNG,
        
        TIMER_PARAMETRIEREN_EINSCHALTVERZOEGERUNG_SPEICHERND,
        
        TIMER_PARAMETRIEREN_IMPULS,
        
        TIMER_PARAMETRIEREN_IMPULS_VERLAENGERT,
        
        UMWANDLER_BCD_DI,
        
        UMWANDLER_BCD_I,
        
        UMWANDLER_CEIL,
        
        UMWANDLER_DI_BCD,
        
        UMWANDLER_DI_R,
        
        UMWANDLER_FLOOR,
        
        UMWANDLER_I_BCD,
        
        UMWANDLER_I_DI,
        
        UMWANDLER_INV_DI,
        
        UMWANDLER_INV_I,
        
        UMWANDLER_NEG_DI,
        
        UMWANDLER_NEG_I,
        
        UMWANDLER_NEG_R,
        
        UMWANDLER_ROUND,
        
        UMWANDLER_TRUNC,
        
        VERGLEICHER_GROESSER_D,
        
        VERGLEICHER_GROESSER_GLEICH_D,
        
        VERGLEICHER_GROESSER_GLEICH_I,
        
        VERGLEICHER_GROESSER_GLEICH_R,
        
        VERGLEICHER_GROESSER_I,
        
        VERGLEICHER_GROESSER_R,
        
        VERGLEICHER_ISTGLEICH_D,
        
        VERGLEICHER_ISTGLEICH_I,
        
        VERGLEICHER_ISTGLEICH_R,
        
        VERGLEICHER_KLEINER_D,
        
        VERGLEICHER_KLEINER_GLEICH_D,
        
        VERGLEICHER_KLEINER_GLEICH_I,
        
        VERGLEICHER_KLEINER_GLEICH_R,
        
        VERGLEICHER_KLEINER_I,
        
        VERGLEICHER_KLEINER_R,
        
        VERGLEICHER_UNGLEICH_D,
        
        VERGLEICHER_UNGLEICH_I,
        
        VERGLEICHER_UNGLEICH_R,
        
        VERSCHIEBEN_MOVE,
        
        WORTVERK_WORT_ODER_DOPPELWORT,
        
        WORTVERK_WORT_ODER_WORT,
        
        WORTVERK_WORT_UND_DOPPELWORT,
        
        WORTVERK_WORT_UND_WORT,
        
        WORTVERK_WORT_XOR_DOPPELWORT,
        
        WORTVERK_WORT_XOR_WORT,
        
        ZAEHLER_PARAMETRIEREN,
        
        ZAEHLER_PARAMETRIEREN_RUECKWAERTS,
        
        ZAEHLER_PARAMETRIEREN_VORWAERTS,
        
        ZAEHLER_RUECKWAERTS,
        
        ZAEHLER_SETZE_ZAEHLERSTAND,
        
        ZAEHLER_VORWAERTS,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_UEBERLAUF")]
        STATUSBITS_UEBERLAUF1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_UEBERLAUF_GESPEICHERT")]
        STATUSBITS_UEBERLAUF_GESPEICHERT1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_UNGUELTIGE_OPERATION")]
        STATUSBITS_UNGUELTIGE_OPERATION1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_BIE_REGISTER")]
        STATUSBITS_BIE_REGISTER1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT")]
        STATUSBITS_ERGEBNISBIT1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT_GROESSER_GLEICH")]
        STATUSBITS_ERGEBNISBIT_GROESSER_GLEICH1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT_GROESSER")]
        STATUSBITS_ERGEBNISBIT_GROESSER1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT_KLEINER_GLEICH")]
        STATUSBITS_ERGEBNISBIT_KLEINER_GLEICH1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT_KLEINER")]
        STATUSBITS_ERGEBNISBIT_KLEINER1,
        
        [System.Xml.Serialization.XmlEnumAttribute("STATUSBITS_ERGEBNISBIT_UNGLEICH")]
        STATUSBITS_ERGEBNISBIT_UNGLEICH1,
        
        STATUSBITS_OPEN_UEBERLAUF,
        
        STATUSBITS_OPEN_UEBERLAUF_GESPEICHERT,
        
        STATUSBITS_OPEN_UNGUELTIGE_OPERATION,
        
        STATUSBITS_OPEN_BIE_REGISTER,
        
        STATUSBITS_OPEN_ERGEBNISBIT,
        
        STATUSBITS_OPEN_ERGEBNISBIT_GROESSER_GLEICH,
        
        STATUSBITS_OPEN_ERGEBNISBIT_GROESSER,
        
        STATUSBITS_OPEN_ERGEBNISBIT_KLEINER_GLEICH,
        
        STATUSBITS_OPEN_ERGEBNISBIT_KLEINER,
        
        STATUSBITS_OPEN_ERGEBNISBIT_UNGLEICH,

        StartSine,

        CompareSine,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    public enum OperandStateEnum {

        Mandatory,

        Optional,

        Empty,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    public enum TestSource {

        ILCode,

        DiagramData,
    }
}
