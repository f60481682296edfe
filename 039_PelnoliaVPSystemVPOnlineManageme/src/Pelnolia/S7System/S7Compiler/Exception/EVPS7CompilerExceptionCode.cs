using System;

namespace Pelnolia.S7System.S7Compiler.Exception
{
    /// <summary>
    /// Result codes of the block compiler (S7C_*), the disassembler (S7D_*) and this library (1000
    /// and up). The sign and range of a value tell which group it belongs to. Code that stores or
    /// compares these values by number breaks if any existing number is changed.
    /// </summary>
    public enum EVPS7CompilerExceptionCode
    {
        // Compilermeldungen
        S7C_ERROR_KEIN_FEHLER = 0, // Kein Fehler

        /// <summary>
        /// Codes 10 to 122 are about declarations, block headers, calls and jumps. 48 has no
        /// member, so a cast from 48 gives an unnamed value and Enum.IsDefined returns false for
        /// it.
        /// </summary>
        S7C_ERROR_ZU_VIELE_VARIABLEN = 10, // zu viele Variable
        S7C_ERROR_VAR_ZU_LANG = 11, // Variablenname zu lang
        S7C_ERROR_MEM_ERR_VAR_ANLEGEN = 12, // Speicherfehler beim Anlegen einer Variablen
        S7C_ERROR_SYNTAX_FEHLER_ARRAY = 13, // Syntaxfehler bei Array-Deklaration
        S7C_ERROR_TYP_NICHT_BEKANNT = 14, // Datentyp nicht bekannt
        S7C_ERROR_ARRAY_ZU_GROSS = 15, // Array zu gross
        S7C_ERROR_UNGUELTIGE_ZEICHEN_IN_VAR_NAME = 16, // Ungültige Zeichen in Variablennamen
        S7C_ERROR_END_VAR_ERWARTET = 17, // END_VAR Fehlt
        S7C_ERROR_BST_TYP_NICHT_RICHTIG = 18,
        /// <summary>
        /// The limit in this comment is given as text only. Nothing in this enum enforces it.
        /// </summary>
        S7C_ERROR_AUTHOR_ZU_LANG = 19, // Das AUTHOR Attribut ist zu lang (Max. 12 Zeichen)
        S7C_ERROR_FAMILY_ZU_LANG = 20, // Das FAMILY Attribut ist zu lang (Max. 8 Zeichen)
        S7C_ERROR_NAME_ZU_LANG = 21, // Das NAME Attribut im Bausteinkopf ist zu lang (Max. 8 Zeichen)
        S7C_ERROR_BAUSTEIN_UNVOLLSTAENDIG = 22, // Der Baustein ist unvollständig und wird deswegen nicht geschrieben
        S7C_ERROR_AUTHOR_BEREITS_ERFASST = 23,
        S7C_ERROR_FAMILY_BEREITS_ERFASST = 24,
        S7C_ERROR_NAME_BEREITS_ERFASST = 25,
        S7C_ERROR_VERSION_BEREITS_ERFASST = 26,
        S7C_ERROR_KNOWHOW_BEREITS_ERFASST = 27,
        S7C_ERROR_UNLINKED_BEREITS_ERFASST = 28,
        S7C_ERROR_READONLY_BEREITS_ERFASST = 29,
        S7C_ERROR_BST_NR_UNGUELTIG = 30,
        S7C_ERROR_OB_STR_ERWARTET = 31,
        S7C_ERROR_DB_STR_ERWARTET = 32,
        S7C_ERROR_FB_STR_ERWARTET = 33,
        S7C_ERROR_FC_STR_ERWARTET = 34,
        S7C_ERROR_TEMP_VAR_SCHON_ERFASST = 35,
        S7C_ERROR_VAR_INPUT_SCHON_ERFASST = 36,
        S7C_ERROR_VAR_OUTPUT_SCHON_ERFASST = 37,
        S7C_ERROR_VAR_IN_OUT_SCHON_ERFASST = 38,
        S7C_ERROR_TITLE_BEREITS_ERFASST = 39,
        S7C_ERROR_BST_FLAGS_ERWARTET = 40,
        S7C_ERROR_UNERWARTETES_S_WORT_IM_CODE_BEREICH = 41,
        S7C_ERROR_FALSCHE_REIHENFOLGE_VAR_DEKL = 42,
        S7C_ERROR_DEKLARATION_IN_BST_NICHT_ERLAUBT = 43,
        S7C_ERROR_VAR_NAME_BEREITS_VORHANDEN = 44,
        S7C_ERROR_BEGIN_ERWARTET = 45,
        S7C_ERROR_END_DATA_BLOCK_ERWARTET = 46,
        S7C_ERROR_FB_FUER_INSTANZ_DB_ERWARTET = 47,
        S7C_ERROR_FB_NICHT_BEKANNT = 49,
        S7C_ERROR_ZU_VIELE_NETZWERKE = 50,
        S7C_ERROR_MC7_SPEICHER_VOLL = 51,
        S7C_ERROR_UNERWARTETES_END_STRUCT = 52,
        S7C_ERROR_VERSCHACHTELTE_STRUCT_NICHT_ERLAUBT = 53,
        S7C_ERROR_END_STRUCT_ZUVIEL = 54,
        S7C_ERROR_STRING_MAX_254 = 55,
        S7C_ERROR_ZU_VIELE_BAUSTEINE_IN_DATEI = 56,
        S7C_ERROR_UNLINKED_NUR_IN_DB_ERLAUBT = 57,
        S7C_ERROR_VAR_NICHT_BEKANNT = 58,
        S7C_ERROR_PARAMETERTYP_ALS_OUT_PUT_NICHT_MOEGLICH = 59,
        S7C_ERROR_UNGUELTIGER_ANY_PARAM = 60,
        S7C_ERROR_UNGUELTIGER_POINTER_PARAM = 61,
        S7C_ERROR_KONSTANTE_PASST_NICHT_ZU_VARIABLE = 62,
        S7C_ERROR_KONSTANTE_NICHT_BEI_OUTPUT_ERLAUBT = 63,
        S7C_ERROR_TYPEN_KONFLIKT = 64,
        S7C_ERROR_DI_ANGABE_BEI_FB_AUFRUF_NICHT_MOEGLICH = 65,
        S7C_ERROR_PE_NUR_BEI_INPUT_MOEGLICH = 66,
        S7C_ERROR_PA_NUR_BEI_OUTPUT_MOEGLICH = 67,
        S7C_ERROR_OPERAND_UNGUELTIG = 68,
        S7C_ERROR_ANY_POINTER_NUR_ALS_INPUT = 69,
        S7C_ERROR_FC_PARAM_ERWARTET = 70,
        S7C_ERROR_FB_PARAM_ERWARTET = 71,
        S7C_ERROR_DB_PARAM_ERWARTET = 72,
        S7C_ERROR_SDB_PARAM_ERWARTET = 73,
        S7C_ERROR_T_PARAM_ERWARTET = 74,
        S7C_ERROR_Z_PARAM_ERWARTET = 75,
        S7C_ERROR_VORGABEWERT_BEI_PARAMTYP_NICHT_MOEGLICH = 76,
        S7C_ERROR_VORGABEWERT_NUR_BEI_DB_FB_MOEGLICH = 77,
        S7C_ERROR_VORGABEWERT_KEINE_GUELTIGE_KONSTANTE = 78,
        S7C_ERROR_VORGABEWERT_PASST_NICHT_ZU_TYP = 79,
        S7C_ERROR_SPRUNG_MARKE_FEHLERHAFT = 80,
        S7C_ERROR_ZU_VIELE_SPRUNGBEFEHLE_IM_BST = 81,
        S7C_ERROR_SPRUNG_ZIEL_DOPPELT = 82,
        S7C_ERROR_ZU_VIELE_SPRUNGZIELE_IM_BST = 83,
        S7C_ERROR_SPRUNGZIEL_NICHT_GEFUNDEN = 84,
        S7C_ERROR_BST_DOPPELT_VORHANDEN = 85,
        S7C_ERROR_OB_KANN_VAR_NICHT_WEITERLEITEN = 86,
        S7C_ERROR_VARIABLE_NICHT_MEHR_VORHANDEN = 87,
        S7C_ERROR_BIT_GROESSE_STIMMT_NICHT_VAR_PARAM = 88,
        S7C_ERROR_VAR_PARAM_TYPEN_STIMMEN_NICHT_UEBEREIN = 89,
        S7C_ERROR_EINGANGS_PARAM_ERWARTET = 90,
        S7C_ERROR_AUSGANGS_PARAM_ERWARTET = 91,
        S7C_ERROR_NUR_ELEMENTARE_TYPEN_ERLAUBT = 92,
        S7C_ERROR_NUR_ELEMENTARE_UND_PARAM_TYPEN_ERLAUBT = 93,
        S7C_ERROR_PARAMETER_TYP_NICHT_ERLAUBT = 94,
        S7C_ERROR_VARIABLE_NICHT_BEKANNT = 95,
        S7C_ERROR_VORGABE_WERT_FALSCH = 96,
        S7C_ERROR_BAUSTEIN_STIMMT_NICHT_MIT_FENSTER_UEBEREIN = 97,
        S7C_ERROR_SPEICHERMANGEL = 98,
        S7C_ERROR_FALSCHER_AUFBAU_SPL_BEFEHL = 99,
        S7C_ERROR_ARRAYS_SIND_NICHT_GLEICH = 100,
        S7C_ERROR_STRUCTS_SIND_NICHT_GLEICH = 101,
        S7C_ERROR_OB_LSTACK_ZU_KLEIN = 102,
        S7C_ERROR_SWORT_ALS_VAR_NAME_VERBOTEN = 103,
        S7C_ERROR_UNGUELTIGES_ZEICHEN_IN_STR = 104,
        S7C_ERROR_PARAMETER_TYP_IN_STRUCT_NICHT_ERLAUBT = 105,
        S7C_ERROR_ANZ_KL_AUF_ZU_FEHLER = 106,

        S7C_ERROR_DI_ANGABE_FEHLT = 107,
        S7C_ERROR_UNGUELTIGER_CALL = 108,
        S7C_ERROR_ZU_VIELE_LOKALINSTANZEN = 109,
        S7C_ERROR_LOKAL_INSTANZ_NUR_BEI_STATIC_FB_ERLAUBT = 110,
        S7C_ERROR_FB_SFB_IST_NICHT_BEKANNT = 111,
        S7C_ERROR_INSTANZ_FB_ADR_NICHT_GEFUNDEN = 112,
        S7C_ERROR_LOKAL_INSTANZ_VAR_BEFEHL_UNGUELTIG = 113,
        S7C_ERROR_BEI_LOKALINSTANZ_NUR_KOMPLETTADR_DB = 114,
        S7C_ERROR_UNGUELTIGE_LOKALINSTANZ = 115,
        S7C_ERROR_FEHLER_BEI_ERMITTELN_VARSIZE_BST = 116,
        S7C_ERROR_CALL_FC_SFC_AUFRUF_STIMMT_NICHT_MEHR = 117,
        S7C_ERROR_DI_IST_KEIN_DI = 118,
        S7C_ERROR_DI_GEHOEHRT_ZU_EINEM_ANDEREN_FB = 119,
        S7C_ERROR_UDT_NICHT_BEKANNT = 120,
        S7C_ERROR_BAUSTEIN_KONNTE_NICHT_GELIEFERT_WERDEN = 121,
        S7C_ERROR_ZU_VIELE_AWL_ZEILEN = 122,

        /// <summary>
        /// Codes 501 to 564 are about single statements, operands, constants and parameter passing.
        /// 518, 524, 526 and 528 have no member and give unnamed values when cast.
        /// </summary>
        S7C_ERROR_KEIN_ABSCHLUSS_ZEICHEN = 501, // Abschlusszeichen fehlt ; oder
        S7C_ERROR_KONSTANTE_AUSSERHALB_BEREICH = 502, // Konstante ausserhalb des erlaubten Bereichs
        S7C_ERROR_KONSTANTE_NICHT_BEKANNT = 503, // es wurde nach einer Konstanten gesucht, aber eine Zahl gefunden die nicht als Konstante erkannt wird.
        S7C_ERROR_BEFEHL_NICHT_BEKANNT = 504, // Befehl nicht bekannt
        S7C_ERROR_UNBEKANNTER_FEHLER = 505, // Unbekannter Fehler
        S7C_ERROR_PARAMETER_NICHT_VORHANDEN = 506, // Parameter nicht vorhanden
        S7C_ERROR_ERSTER_PARAMETER_AUSSERHALB = 507, // Erster Parameter ausserhalb des erlaubten Bereiches
        S7C_ERROR_ZWEITER_PARAMETER_AUSSERHALB = 508, // Zweiter Parameter ausserhalb des erlaubten Bereichs
        S7C_ERROR_NUR_BITOPERAND_ERLAUBT = 509, // Bitadresse vergessen
        S7C_ERROR_KEINE_BITOPERAND_ERLAUBT = 510, // Diese Operation ist nur mit Byteoperand erlaubt
        S7C_ERROR_PARAMETER_AUSSERHALB = 511, // Parameter ausserhalb des erlaubten Bereiches
        S7C_ERROR_KONSTANTE_NICHT_KORREKT_ANGEGEBEN = 512, // Konstante wurde fehlerhaft angegeben
        S7C_ERROR_FEHLER_REGISTERANGABE = 513, // Fehler in Registeradresse.
        S7C_ERROR_FEHLER_POINTERANGABE = 514, // Pointerformat stimmt nicht
        S7C_ERROR_BYTE_ADRESSE_AUSSERHALB = 515, // Byteadresse stimmt nicht
        S7C_ERROR_BIT_ADRESSE_AUSSERHALB = 516, // Bitadresse stimmt nicht
        S7C_ERROR_LEERZEILE = 517, // Es wurde eine leere Zeile erkannt
        S7C_ERROR_BOOL_KONST_FALSCH = 519, // Fehler bei Boolscher Konstante (TRUE oder FALSE oder 1 oder 0 )
        /// <summary>
        /// The ranges in these comments describe the input the compiler accepts. They are not
        /// checked here.
        /// </summary>
        S7C_ERROR_HEX_ZAHL_UNGUELTIG = 520, // Ungültige Hexadezimale Zahl (gültig: 16#0000 bis 16#ffff)
        S7C_ERROR_DUAL_ZAHL_UNGUELTIG = 521, // Ungültige Duale Zahl (Gültig sind 8Bit max. O00000000 bis 0b11111111)
        S7C_ERROR_Z_KONST_FALSCH = 522, // Fehler bei Z-Konstante
        S7C_ERROR_UNGUELTIGER_STRING_PARAM = 523, // Ungültiger Stringparameter.
        S7C_ERROR_UNGUELTIGER_ARRAY_PARAM = 525, // Ungültiger Arrayparameter.
        S7C_ERROR_UNGUELTIGER_DT_PARAM = 527, // Ungülter Datentypparameter
        S7C_ERROR_UNGUELTIGE_PARAM_UEBERGABE = 529, // Ungültige Parameteruebergabe.
        S7C_ERROR_BEI_OB_NUR_TEMP_ERLAUBT = 530, // Bei OB's sind als Programmvariablen nur TEMP'ys zugelässig.
        S7C_ERROR_STAT_VAR_BEI_FC_NICHT_MOEGLICH = 531, // In einer FC sind keine statischen Variablen erlaubt.
        S7C_ERROR_DEKLARATION_HIER_NICHT_ERLAUBT = 532, // Von diesem Operand kann in diesem AWL-Befehl keine Deklarationssicht geliefert werden.
        S7C_ERROR_POINTER_HIER_NICHT_ERLAUBT = 533, // Von diesem Operanden darf hier kein Pointer auf die Variable gebildet werden.
        S7C_ERROR_ANY_HIER_NICHT_ERLAUBT = 534, // Von diesem Operand darf hier kein ANY-Typ geliefert werden.
        S7C_ERROR_FC_TYP_NICHT_ANGEGEBEN = 535, // Funktionsergebnis-Datentyp bei diesem Operand nicht angegeben.
        S7C_ERROR_FC_RUECKGABE_MUSS_ELEMENTAR_SEIN = 536, // Funktionstyp muss elementar sein.
        S7C_ERROR_UNGUELTIGER_ZUSAMMENG_PARAM = 537, // Ungültige Parameter-Zusammengeschachtelung
        S7C_ERROR_ZUSAMMENG_ALS_DURCHGANG_NICHT_ERLAUBT = 538, // Zusammengeschachtele Operanden dürfen hier nicht durchgereicht werden.
        S7C_ERROR_FC_STRING_UEBERGABE_254_ZEICHEN = 539,
        S7C_ERROR_LADE_PARAMETERADRESSE_BEI_FB_IO_NICHT_ERLAUBT = 540, // Von einem FB IO-Parameter darf hier nicht die Parameteradresse in der AWL-Quelle geladen werden.
        S7C_ERROR_LADE_PARAMETERADRESSE_NUR_BEI_BASISPARAMETERN_ERLAUBT = 541, // Hier ist nur das Laden der Parameteradresse bei Basisparametern erlaubt.
        S7C_ERROR_INTERNER_UEBERGABEFEHLER = 542, // Innere Parameterübergabefailed
        S7C_ERROR_FEHLER_ERMITTELN_HOECHSTE_L_ADRESSE = 543, // Die höchste benutzte LAdresse in einem Baustein konnte nicht ermittelt werden.
        /// <summary>
        /// The 8K limit here means an offset from 0 to 8191 after the comma.
        /// </summary>
        S7C_ERROR_BEFEHL_NUR_BIS_8K_ADRESSIERBAR = 544, // Bei diesem Befehl darf sich die Adresse hinter dem Komma nur im Bereich 0 bis 8191 bewegen.
        S7C_ERROR_BLD_SEQUENZ_UNBEKANNT = 545, // Die Bildungssequenz für diese Mnemonliste ist in dieser Version des Compilers noch nicht bekannt.
        S7C_ERROR_PARAMETERTYP_NUR_ALS_IN_MOEGLICH = 546, // Der Parametertyp IN ist bei diesen Bausteintypen nur erlaubt.
        S7C_ERROR_BAUSTEINTYP_NICHT_ERKANNT = 547, // Der Bausteintyp konnte nicht erkannt werden.
        S7C_ERROR_BEI_FB_IO_STRINGS_NUR_254_ERLAUBT = 548, // Bei FB IO-Parameter sind in dieser Version keine STRINGS grosser als 254 erlaubt.
        S7C_ERROR_BEI_FC_NUR_BEI_TEMP_STRINGS_UNGLEICH_254_ERLAUBT = 549, // Stringgrössen größer 254 sind bei FC zwar erlaubt, dürfen aber dort nur für TEMP-variablen benutzt werden
        S7C_ERROR_FEHLER_ARRAY_DIMENSIONEN_ANGABE = 550,
        S7C_ERROR_ARRAY_TYP_NICHT_ERLAUBT = 551, // Ein Feldtyp hier nicht erlaubt.
        S7C_ERROR_FEHLER_BEIM_ALLOKIEREN_VON_SPEICHER = 552, // Fehler beim Allokieren von Speicher
        S7C_ERROR_FEHLER_BEREICHSANGABE = 553, // Falsch angegebener Bereich (Array)
        S7C_ERROR_BEI_FC_PARAMETERN_ODER_TEMP_KEINE_VORBELEGUNG = 554, // Bei FC-Parametern oder Temp-Variablen können in dieser Version des Compilers noch keine Vorbelegungen vergeben werden.
        S7C_ERROR_BEREICHSUEBERSCHREITUNG_BEI_ARRAY_VORBELEGUNG = 555,
        S7C_ERROR_ARRAY_OF_STRUCT_KANN_NICHT_VORBELEGT_WERDEN = 556, // Die Vorbelegung von ARRAY OF STRUCT ist in dieser Version noch nicht möglich.
        S7C_ERROR_ZUSAMMENGESETZTE_IO_BEI_FB_NICHT_VORBELEGBAR = 557, // Die Vorbelegung von IO-Parametern von FB's mit nochmaligen zusammengesetzten Typen ist in dieser Version noch nicht möglich.
        S7C_ERROR_NOETIGER_SPEICHER_FUER_AKTUALWERTE_ERMIITELN_ZU_HOCH = 558, // Der benoetigte Speicher für Vorbelegende Werte zu hoch.
        S7C_ERROR_NO_SUCH_PARAMETERTYP = 559, // Parametertyp nicht bekannt
        S7C_ERROR_KEINE_PARAMETER_DES_BST_GEFUNDEN = 560, // Kann keine Parameter eines Bausteins ermitteln.
        S7C_ERROR_PARAMATERTYP_BEI_DB_NICHT_ERLAUBT = 561, // Parametertyp bei DB nicht erlaubt,
        S7C_ERROR_VORRBELEG_1_NICHT_ERLAUBT = 562, // Dokumentationssprachenspezifische Vorbelegungsart ist nicht erlaubt.
        S7C_ERROR_FEHLER_DATEI_LESEN = 563, // Fehler bei Datei lesen.
        S7C_ERROR_FEHLER_OB_DATEI_SCHREIBEN_ONLINE = 564, // Spezieller Online-Compiler-Fehler bei internen OB-Datei schreiben.

		// Vorbelegungsfehler bei Konstanten, die in AWL-Befehle eingebettet sind
		S7C_ERROR_VORBELEG_ZU_VIELE_KLAMMER_ZU = -189, // Zu viele schliessende Klammern.
		/// <summary>
		/// Default-value errors run from -189 down to -197. Their order here does not follow their
		/// numbers, so find a code by its value, not by where it sits in the list.
		/// </summary>
		S7C_ERROR_VORBELEG_FEHLERHAFTE_WIEDERHOLUNGSANGABE = -190, // Fehlerhafte Wiederholungsangabe.
		S7C_ERROR_VORBELEG_KEINE_WIEDERHOLUNGSSEQUENZ = -191, // Keine Wiederholungssequenz vorhanden.
		S7C_ERROR_VORBELEG_FEHLER_WERTANGABE = -192, // Vorbelegungswert fehlerhaft angegeben.
		S7C_ERROR_VORBELEG_ZU_VIELE_KLAMMER_AUF = -193, // Zu viele öffnende Klammern.
		S7C_ERROR_VORBELEG_KEINE_FOLGEWERTE_GEFUNDEN = -194, // Die Anzahl der folgenden Werte ist Null !
		S7C_ERROR_VORBELEG_INTERNER_BEARBEITUNGSFEHLER_1 = -195, // Interner Bearbeitungsfehler 1.
		S7C_ERROR_VORBELEG_FEHLER_ANZAHL_FOLGENDE_WERTE_IST_NULL = -196, // Anzahl der folgenden Werte ist Null.
		S7C_ERROR_VORBELEG_FEHLER_BINAERBUFFER_ZU_KLEIN = -197, // Der Binaerbuffer für die Vorbelegungswerte ist zu klein.


		/// <summary>
		/// Disassembler codes run from -100 to -188. They are negative, like the default-value
		/// errors, so a test for a negative value does not tell the two groups apart.
		/// </summary>
		S7D_ERROR_FKT_PARAMETER_FEHLER = -100, // Fehlerhafte Funktionsparameter bei der Dissemblierfunktion.
		/// <summary>
		/// A bit address counts from 0 to 7, so any value above 7 is reported with this code.
		/// </summary>
		S7D_ERROR_BIT_ADRESSE_OVERFLOW = -101, // Bitadresse größer als 7.
		S7D_ERROR_NO_SUCH_MC7 = -102, // Kenner für MC7-Code nicht bekannt.

		S7D_ERROR_ZEICHEN_ANGABE_FEHLERHAFT = -103, // Fehlerhafte Zeichenangabe.
		S7D_ERROR_COUNTERWERT_FEHLERHAFT = -104, // Fehlerhafter Counterwert.
		S7D_ERROR_S5TWERT_FEHLERHAFT = -105, // Fehlerhafter S5T Typ.
		S7D_ERROR_IECTIME_WERT_FEHLERHAFT = -106, // Fehlerhafte IEC_TIMER Typ.
		S7D_ERROR_DATE_WERT_FEHLERHAFT = -107, // Fehlerhafter DATE Typ.
		S7D_ERROR_TOD_WERT_FEHLERHAFT = -108, // Fehlerhafter TIME_OF_DAY Typ.
		S7D_ERROR_PARAMETER_OVERFLOW = -109, // Überlauf bei der Parameteranzahl.
		S7D_ERROR_FEHLER_DATEI_OEFFNEN = -110, // Fehler beim Öffnen eine Datei.
		S7D_ERROR_FEHLER_DATEI_SCHREIBEN = -111, // Fehler beim Schreiben in eine Datei.
		S7D_ERROR_CODELAENGE_IST_NULL = -112, // Codelänge des Bausteins ist Null.


		/// <summary>
		/// The disassembler codes continue at -150. The numbers from -113 to -149 have no member.
		/// </summary>
		S7D_ERROR_NO_SUCH_BAUSTEIN = -150, // Es soll ein nicht bekannter Baustein disassemblieret werden.
		S7D_ERROR_FEHLER_PARASTRUCT_ANLEGEN = -151, // Fehler beim Anlegen des Parameter-Array.
		S7D_ERROR_ARRAY_DIMENSION_UEBERSCHRITTEN = -152, // Die Anzahl der maximalen Feldgrenzen ist überschritten.
		S7D_ERROR_ARRAY_BEGINN_KLEINER_ENDE = -153, // Der erste Feldwert (Gross) ist grösser als der letzte Feldwert (Klein)
		S7D_ERROR_ANZAHL_ARRAYFELDER_ZU_HOCH = -154, // Die Anzahl der Arrayfelder ist zu hoch
		S7D_ERROR_STRUCT_MAX_SCHACHTELUNGSTIEFE_UEBERSCHRITTEN = -155, // Maximale Struct-Schachtelungstiefe überschritten
		S7D_ERROR_FEHLER_ARRAY_STRING_ERMITTELN = -156, // Fehler beim Ermittel eines Arraystrings
		S7D_ERROR_FEHLER_ELEMTAR_TYP_STRING_ERMITTELN = -157, // Fehler beim Ermitteln eines elementaren Typstrings
		S7D_ERROR_FEHLER_STRUCT_STRING_ERMITTELN = -158, // Fehler beim Ermitteln eines Structstrings
		S7D_ERROR_FEHLER_STRING_STRING_ERMITTELN = -159, // Fehler beim Ermitteln eines Stringstrings
		S7D_ERROR_FEHLER_STRING_ANZAHL_ZEICHEN = -160, // Fehler in der Zeichenanzahl
		S7D_ERROR_NO_SUCH_BEREICH = -161, // Bereich kann nicht ermittelt werden.
		S7D_ERROR_FEHLER_VAR_LAENGE_ERMITTELN = -162, // Fehler beim Ermitteln der Variablenlänge.
		S7D_ERROR_NO_SUCH_VAR_LAENGE = -163, // kennt diese Variablenlänge nicht.

		S7D_ERROR_FEHLER_SPEICHER_ALLOK = -164, // Fehler beim Allokieren von Speicher.
		S7D_ERROR_FEHLER_ARRAY_VORBELEGUNG = -165, // Fehler bei Arrayvorbelegung
		S7D_ERROR_VORBELEGSTRING_ZU_KLEIN = -166, // Vorbelegungsstring ist zu klein.
		S7D_ERROR_FEHLER_WERT_STRING_BILDEN = -167, // Fehler beim Bilden eines Wertstrings
		S7D_ERROR_FEHLER_DT_STRING_BILDEN = -168, // Fehler beim Bilden eines Datentypstrings
		S7D_ERROR_PARAMETER_TYP_VORBELEGUNG_NICHT_ERLAUBT = -169, // PArameter typen sind bei Vorbelegung nicht erlaubt
		S7D_ERROR_FEHLER_PARAMETERTYP_STRING_ERMITTELN = -170, // Fehler beim Ermitteln eines Parametertypstrings
		S7D_ERROR_ANZAHL_NETZWERKE_ZU_HOCH = -171, // Zu viele Netzwerke.
		S7D_ERROR_ANZAHL_NETZWERK_FEHLERHAFT = -172, // Fehler bei Netzwerkanzahl.
		S7D_ERROR_FEHLER_SPRUNG_STRUCT_ANLEGEN = -173, // Fehler beim Anlegen der Sprungstruktur.
		S7D_ERROR_FEHLER_DATEI_HANDLING = -174, // Fehler beim Filehandling
		S7D_ERROR_FEHLER_MARKEN_EINSETZEN = -175, // Fehler beim Einsetzen der Marken.
		S7D_ERROR_FEHLER_AUFGERUFENER_FC_NICHT_VORHANDEN = -176, // Der aufgerufenen Fc konnte nicht im Array aller Parameterstrukturen gefunden werden.
		S7D_ERROR_MPI_PROTOKOLL_FEHLER = -177, // Fehler beim Ansprechen des MPI_ADRESSEN_PROTOKOLLS.
		S7D_ERROR_FEHLER_PARAMETERANGABE_FUER_AUFRUF_FC = -178, // Fehler bei den Parameterangabe für den Aufruf einer FC.
		S7D_ERROR_FEHLER_CALL_ERMITTELN = -179, // Fehler beim Aufruf des Unterprogramms ermitteln.
		S7D_ERROR_FEHLER_PARAM_ADRESSEN_ERMITTELN = -180, // Fehler beim Ermitteln von Parameteradressen.
		S7D_ERROR_FEHLER_AUFGERUFENER_FB_NICHT_VORHANDEN = -181, // Der aufgerufenen Fb konnte nicht im Array aller Parameterstrukturen gefunden werden.
		S7D_ERROR_FEHLER_LOKALINSTANZ_STRING_ERMITTELN = -182, // Fehler beim Ermitteln eines Lokalinstanzstrings.
		S7D_ERROR_FEHLER_LOKALINSTANZ_NAME_NICHT_GEFUNDEN = -183, // Fehler beim Ermitteln eines Lokalinstanznamens.
		S7D_ERROR_TIMESTAMP_ERROR = -184, // Fehler beim Ermitteln von Timestamp-Daten.
		S7D_ERROR_NO_SUCH_LOKALINSTANZ = -185, // Lokalinstanztyp nicht gefunden.
		S7D_ERROR_FEHLER_ERMITTELN_ADRESSEN_BAUSTEINPARAMETER = -186, // Fehler beim Ermitteln der Parameteradressen.
		/// <summary>
		/// This error means the parameters add up to more than 64k.
		/// </summary>
		S7D_ERROR_PARAMETER_UEBERSCHREITEN_64K = -187, // Parameteranhäufung -> überschreitet 64k.
		S7D_ERROR_FEHLER_AKTUALWERT_ERMITTELN = -188,

        /// <summary>
        /// Marks the lower bound of the library's own codes. It has the same value, 1000, as
        /// ConnectToCompilerFailed, so Enum.GetName and ToString on 1000 may return either name.
        /// Avoid calling ToString on this value when showing it to users.
        /// </summary>
        _StartIndex = 1000,
        ConnectToCompilerFailed = 1000,
        /// <summary>
        /// The members from here up to BlockReCompileBinaryDataInvalid have no explicit value, so
        /// each one is one greater than the member before it. InvalidBlockSource is 1001 and
        /// BlockReCompileBinaryDataInvalid is 1021. Putting a new member in the middle changes
        /// every number after it, so add new members at the end or give them explicit values.
        /// </summary>
        InvalidBlockSource,
        EmptyMonitoringData,
        BlockSupplierementFailed,
        BlockRegisteringInstanceFailed,
        BlockRegisteringFailed,
        BlockCompileInstanceFailed,
        BlockWriteInstanceFailed,
        BlockSyntaxCheckInstanceFailed,
        BlockParameterCheckInstanceFailed,
        BlockStatusCheckInstanceFailed,
        /// <summary>
        /// BlockCompileFailed is 1011. It follows the eleven members counted upward from 1000.
        /// </summary>
        BlockCompileFailed,
        BlockWriteFailed,
        BlockSyntaxCheckFailed,
        BlockParameterCheckFailed,
        BlockStatusCheckFailed,
        BlockWriteCodeunitInstanceFailed,
        BlockParameterCheckCalledInstanceFailed,
        /// <summary>
        /// CompilerRelationInvalid is 1018.
        /// </summary>
        CompilerRelationInvalid,
        BlockReCompileInstanceFailed,
        BlockReCompileInitFailed,
        BlockReCompileBinaryDataInvalid,
        /// <summary>
        /// This block starts at a fixed 1100, so it stays put when members are added above it. That
        /// only holds while the implicit run ends below 1100.
        /// </summary>
        RegisterCompilerLibraryNotFound = 1100,
        RegisterCompilerLibraryFailed = 1101,

        /// <summary>
        /// Marks the upper bound of the library's own codes. Keep every new code below 10000 and at
        /// or above 1000.
        /// </summary>
        _EndIndex = 10000,
    }
}
