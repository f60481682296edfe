using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
    public class EcExportVariables
    {
        public static bool Export(EcDevice device, string formatName, string fileName)
        {
            if (Logger.InternalError.Assert(device != null, "Export: device is null!"))
                return false;

            if (Logger.InternalError.Assert(formatName != null, "Export: formatName is null!"))
                return false;

            if (Logger.InternalError.Assert(fileName != null, "Export: fileName is null!"))
                return false;

            var f = new List<VariableExportBase>
            {
                new VariableExportFormatCsv(),
                new VariableExportFormatPlc(),
                new VariableExportFormatPdLayout()
            }.FirstOrDefault(f2 => f2.GetName().Equals(formatName));
            return (f != null) && f.Export(device, fileName);
        }

        public class CsvHelper
        {
            public static char DefaultListSeparator
            {
                get 
                {
                    var csvSeps = CultureInfo.CurrentCulture.TextInfo.ListSeparator.ToCharArray();
                    return (csvSeps.Length != 1) ? ' ' : csvSeps[0];
                }
            }

            private static string FormatString(string s, char sep)
            {
                if (string.IsNullOrEmpty(s))
                    return "";

                s = s.Replace("\r\n", "\\r\\n");
                s = s.Replace("\r", "\\r");
                s = s.Replace("\n", "\\n");
                s = s.Replace(sep + "", "_");
                return s;
            }

            public static List<string[]> Read(string file)
            {
                return Read(file, DefaultListSeparator);
            }

            public static List<string[]> Read(string file, char sep)
            {
                return File.ReadAllLines(file).Select(line => line.Split(new[] { sep })).ToList();
            }

            public static void Write(string file, IEnumerable<string[]> content)
            {
                Write(file, content, DefaultListSeparator);
            }

            public static void Write(string file, IEnumerable<string[]> content, char sep)
            {
                var lineList = new List<string>();
                foreach (var line in content)
                {
                    string lineString = "";
                    foreach (var csvValue in line)
                    {
                        if (lineString.Length > 0)
                            lineString += sep;
                        lineString += FormatString(csvValue, sep);
                    }
                    lineList.Add(lineString);
                }
                File.WriteAllLines(file, lineList.ToArray());
            }
        }

        private abstract class VariableExportBase
        {
            public abstract string GetName();

            public abstract bool Export(EcDevice device, string fileName);

            protected bool WriteCsv(IEnumerable<string[]> table, string fileName)
            {
                try
                {
                    CsvHelper.Write(fileName, table);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.InternalError.Assert(false, ex.Message);
                    return false;
                }
            }
        }

        private class VariableExportFormatCsv : VariableExportBase
        {
            public override string GetName()
            {
                return "CSV";
            }

            public override bool Export(EcDevice device, string fileName)
            {
                var variableList = device.ProcessImage.GetDevice().GetProcessVariables();
                var table = new List<string[]>();
                var headerList = new List<string> { "Name" };
                if (device.Emi.FeaturesGrp["ShowVariableComments"].GetAsBoolean(EcEmiProperty.EObject.EValue))
                    headerList.Add("Comment");
                headerList.AddRange(new[] { "Address", "Datatype", "Type", "BitOffset", "BitSize" });
                table.Add(headerList.ToArray());
                foreach (var v in variableList)
                {
                    if (!v.IsAlignmentEntry)
                    {
                        var lineList = new List<string>();
                        lineList.Add(v.FullName);
                        if (device.Emi.FeaturesGrp["ShowVariableComments"].GetAsBoolean(EcEmiProperty.EObject.EValue))
                            lineList.Add(v.Comment);
                        lineList.Add(v.Parent.Slave.Address + "");
                        lineList.Add(v.DataType);
                        lineList.Add(v.IsInput ? "IN" : "OUT");
                        lineList.Add(v.Offset + "");
                        lineList.Add(v.Size + "");
                        table.Add(lineList.ToArray());
                    }
                }
                return WriteCsv(table, fileName);
            }
        }

        private class VariableExportFormatPlc : VariableExportBase
        {
            public override string GetName()
            {
                return "PLC";
            }

            public override bool Export(EcDevice device, string fileName)
            {
                var variableList = device.ProcessImage.GetDevice().GetProcessVariables();
                var table = new List<string[]>
                {
                    new[] {"Name", "Address", "Datatype", "Offset"}
                };
                foreach (var v in variableList)
                {
                    if (!v.IsAlignmentEntry)
                    {
                        var address = (v.IsInput ? "%I" : "%Q");
                        string addressSize;
                        var size = v.Size;
                        if (size == 1)
                            addressSize = "X";
                        else if (size == 8)
                            addressSize = "B";
                        else if (size == 16)
                            addressSize = "W";
                        else if (size == 32)
                            addressSize = "D";
                        else if (size == 64)
                            addressSize = "L";
                        else
                            continue;
                        var offset = v.Offset;
                        if (size == 1)
                        {
                            address += addressSize;
                            address += (offset / 8);
                            address += ".";
                            address += (offset % 8);
                        }
                        else
                        {
                            address += addressSize;
                            address += (offset / 8);
                            if ((offset % 8) > 0)
                                continue;
                        }
                        table.Add(new[] {v.FullName, v.Parent.Slave.Address + "", v.DataType, address});
                    }
                }
                return WriteCsv(table, fileName);
            }
        }

        private class VariableExportFormatPdLayout : VariableExportBase
        {
            private readonly List<Elem> _groups = new List<Elem>();
            private readonly List<string> _lines = new List<string>();

            private class Elem
            {
                public string Name { get; set; }
                public List<EcEniSlaveVariables.Variable> InputVariables { get; private set; }
                public List<EcEniSlaveVariables.Variable> OutputVariables { get; private set; }

                public Elem()
                {
                    InputVariables = new List<EcEniSlaveVariables.Variable>();
                    OutputVariables = new List<EcEniSlaveVariables.Variable>();
                }
            }

            private const int CommentColIndex = 78;

            public override string GetName()
            {
                return "PDLAYOUT";
            }

            public override bool Export(EcDevice device, string fileName)
            {                
                AddHeader();
                AddGroups(device);
                AddSlaves(true, false);
                AddSlaves(false, false);
                AddSlaves(true, true);
                AddSlaves(false, true);
                _lines.Add("#endif");
                File.WriteAllLines(fileName, _lines.ToArray());
                return true;
            }

            private void AddHeader()
            {
                _lines.AddRange(new[] {
                    "/* Process data layout. Generated by " + EcOemDataManager.Instance.Get("ProductName") + 
                    " V" + EcEniEngineDefaults.AssemblyVersionString, 
                    " * DO NOT EDIT!", 
                    " * ", 
                    " * Sample Code:", 
                    " * ", 
                    " * // Getting the process image", 
                    " * EC_T_BYTE* pbyPDIn = ecatGetProcessImageInputPtr();", 
                    " * EC_T_BYTE* pbyPDOut = ecatGetProcessImageOutputPtr();", 
                    " * ", 
                    " * // Accessing the complete PD layout", 
                    " * T_PDLAYOUT_IN* pPDIn = (T_PDLAYOUT_IN*)pbyPDIn;", 
                    " * T_PDLAYOUT_OUT* pPDOut = (T_PDLAYOUT_OUT*)pbyPDOut;", 
                    " * ", 
                    " * // Accessing a single slave of the PD layout", 
                    " * T_PDLAYOUT_IN_SLAVE_1001* pSlaveIn = (T_PDLAYOUT_IN_SLAVE_1001*)(pbyPDIn + PDLAYOUT_IN_OFFSET_SLAVE_1001);", 
                    " * T_PDLAYOUT_OUT_SLAVE_1001* pSlaveOut = (T_PDLAYOUT_OUT_SLAVE_1001*)(pbyPDOut + PDLAYOUT_OUT_OFFSET_SLAVE_1001);", 
                    " */", 
                    "", 
                    "#ifndef PDLAYOUT_H", 
                    "#define PDLAYOUT_H", 
                    "",
                    "#include \"EcOs.h\"", 
                    ""});
            }

            private void AddGroups(EcDevice device)
            {
                var variableList = device.ProcessImage.GetDevice().GetProcessVariables();
                foreach (var variable in variableList)
                {
                    var n = variable.Parent.Slave.Name;
                    var input = variable.IsInput;
                    Elem e = null;
                    foreach (var g in _groups)
                        if (g.Name.Equals(n))
                        {
                            e = g;
                            break;
                        }
                    if (e == null)
                    {
                        e = new Elem { Name = n };
                        _groups.Add(e);
                    }
                    if (input)
                        e.InputVariables.Add(variable);
                    else
                        e.OutputVariables.Add(variable);
                }
            }

            private void AddSlaves(bool forInput, bool forPd)
            {
                if (forPd)
                {
                    if (forInput)
                        _lines.Add("/*-INPUT PD LAYOUT-----------------------------------------------------------*/");
                    else
                        _lines.Add("/*-OUTPUT PD LAYOUT----------------------------------------------------------*/");
                }
                else
                {
                    if (forInput)
                        _lines.Add("/*-INPUT SLAVES--------------------------------------------------------------*/");
                    else
                        _lines.Add("/*-OUTPUT SLAVES-------------------------------------------------------------*/");
                }
                _lines.Add("");
                if (forPd)
                {
                    var d = ("t_" + FormatName("PdLayout_" + (forInput ? "IN" : "OUT"))).ToUpper();
                    _lines.Add("#include EC_PACKED_INCLUDESTART(1)");
                    _lines.Add("typedef struct _" + d);
                    _lines.Add("{");
                }
                var res = 0;
                foreach (var elem in _groups)
                {
                    var groupName = ("t_pdlayout_" + (forInput ? "in_" : "out_") + FormatName(elem.Name)).ToUpper();
                    if ((forInput && (elem.InputVariables.Count == 0)) || (!forInput && (elem.OutputVariables.Count == 0)))
                        continue;

                    var ql = forInput ? elem.InputVariables : elem.OutputVariables;
                    if (!forPd)
                    {
                        res = 0;
                        _lines.Add("#include EC_PACKED_INCLUDESTART(1)");
                        _lines.Add(string.Format("#define {0} {1}", 
                            ("pdlayout_" + (forInput ? "in_" : "out_") + "offset_" + FormatName(elem.Name)).ToUpper(), 
                            ql[0].Offset / 8));
                        _lines.Add("typedef struct _" + groupName);
                        _lines.Add("{");
                    }
                    foreach (var v in ql)
                    {
                        if (!forPd && (v == ql[0]))
                        {
                            var commentLen = (v.Offset % 8);
                            if (commentLen > 0)
                                AddReserveds(commentLen, ref res);
                        }
                        if (v.IsAlignmentEntry)
                            AddReserveds(v.Size, ref res);
                        else
                        {
                            var vn = v.FullName;
                            var i = vn.IndexOf('.');
                            if (i != -1)
                                vn = vn.Substring(i + 1);
                            if (forPd)
                                vn = FormatName(v.FullName) + "_" + vn;
                            var para = FormatDataType(v.DataType, v.Size).Split(new[] { ':' });
                            var smallerThanByte = false;
                            if (para[0].Equals("T_BIT"))
                            {
                                smallerThanByte = true;
                                para[0] = "EC_T_BYTE";
                            }
                            vn = "  " + FormatString(para[0], 11) + " " + FormatVarName(vn, para[0]);
                            if (smallerThanByte)
                            {
                                if (para.Length > 1)
                                {
                                    var bits = uint.Parse(para[1]);
                                    if (bits > 8 && (bits % 8) != 0)
                                    {
                                        var resBytes = bits / 8;
                                        bits = bits % 8;
                                        AddReserveds((resBytes*8), ref res);
                                    }
                                    vn += (bits > 8) ? "[" + (bits / 8) + "];" : " : " + bits + ";";
                                }
                                else
                                    vn += " : 1;";
                            }
                            else
                            {
                                if (para.Length > 1)
                                    vn += "[" + para[1] + "];";
                                else
                                    vn += ";";
                            }
                            vn = FormatString(vn, CommentColIndex);
                            vn += string.Format(" // {0} (Offset: {1}.{2}, Size: {3}.{4}, Datatype: {5})", v.FullName, v.Offset/8, v.Offset%8, v.Size/8, v.Size%8, v.DataType);
                            _lines.Add(vn);
                            if (forPd)
                            {
                                var next = GetNextElem(forInput, v);
                                if (next != null)
                                {
                                    var n = v.Offset + v.Size;
                                    if (n < next.Offset)
                                        AddReserveds(next.Offset - n, ref res);
                                }
                                else
                                {
                                    var n = (v.Offset + v.Size) % 8;
                                    if (n > 0)
                                        AddReserveds(8 - n, ref res);
                                }
                            }
                            else
                            {
                                if (v == ql[ql.Count - 1])
                                {
                                    var n = (v.Offset + v.Size) % 8;
                                    if (n > 0)
                                        AddReserveds(8 - n, ref res);
                                }
                            }
                        }
                    }
                    if (!forPd)
                    {
                        _lines.Add("} EC_PACKED(1) " + groupName + ";");
                        _lines.Add("#include EC_PACKED_INCLUDESTOP");
                        _lines.Add("");
                    }
                }
                if (forPd)
                {
                    var d = ("t_" + FormatName("PdLayout_" + (forInput ? "IN" : "OUT"))).ToUpper();
                    _lines.Add("} EC_PACKED(1) " + d + ";");
                    _lines.Add("#include EC_PACKED_INCLUDESTOP");
                    _lines.Add("");
                }
            }

            private void AddReserveds(uint bitSize, ref int reservedId)
            {
                var size = bitSize;
                var bytes = (size / 8);
                var bits = (size % 8);
                if (bytes > 0)
                {
                    if (bytes > 1)
                        _lines.Add(FormatString("  EC_T_BYTE   byReserved" + (reservedId++) + "[" + bytes + "];", CommentColIndex) + " // Reserved bytes");
                    else
                        _lines.Add(FormatString("  EC_T_BYTE   byReserved" + (reservedId++) + ";", CommentColIndex) + " // Reserved byte");
                }
                if (bits > 0)
                {
                    if (bits > 1)
                        _lines.Add(FormatString("  EC_T_BYTE   byReserved" + (reservedId++) + " : " + bits + ";", CommentColIndex) + " // Reserved bits");
                    else
                        _lines.Add(FormatString("  EC_T_BYTE   byReserved" + (reservedId++) + " : 1;", CommentColIndex) + " // Reserved bit");
                }
            }

            private EcEniSlaveVariables.Variable GetNextElem(bool forInput, EcEniSlaveVariables.Variable elem)
            {
                var next = false;
                foreach (var group in _groups)
                {
                    if ((forInput && (group.InputVariables.Count == 0)) || (!forInput && (group.OutputVariables.Count == 0)))
                        continue;

                    var ql = forInput ? group.InputVariables : group.OutputVariables;
                    foreach (var v in ql)
                    {
                        if (next)
                            return v;

                        if (v == elem)
                            next = true;
                    }
                }
                return null;
            }

            private static string FormatName(string name)
            {
                var newind = name;
                if (newind.IndexOf('[') != -1)
                    newind = newind.Substring(0, newind.IndexOf('['));
                var str = "";
                foreach (var c in newind.ToCharArray())
                {
                    if ((c >= 'A' && c <= 'Z') ||
                        (c >= 'a' && c <= 'z') ||
                        (c >= '0' && c <= '9'))
                        str += c;
                    else
                        str += "_";
                }
                return str.Replace("__", "_").Trim(new[] { '_' });
            }

            private static string FormatString(string name, int len)
            {
                while (name.Length < len)
                    name += " ";
                return name;
            }

            private static string FormatVarName(string name, string type)
            {
                var newName = FormatName(name);
                if (newName.Length > 1)
                    newName = (newName.Substring(0, 1).ToUpper() + newName.Substring(1));
                if (type.Equals("T_BIT"))
                    return "b" + newName;
                if (type.Equals("EC_T_BYTE"))
                    return "by" + newName;
                if (type.Equals("EC_T_WORD"))
                    return "w" + newName;
                if (type.Equals("EC_T_DWORD"))
                    return "dw" + newName;
                if (type.Equals("EC_T_SBYTE"))
                    return "sby" + newName;
                if (type.Equals("EC_T_SWORD"))
                    return "sw" + newName;
                if (type.Equals("EC_T_SDWORD"))
                    return "sdw" + newName;
                if (type.Equals("EC_T_INT"))
                    return "n" + newName;
                if (type.Equals("EC_T_UINT"))
                    return "n" + newName;
                if (type.Equals("EC_T_INT64"))
                    return "qw" + newName;
                if (type.Equals("EC_T_UINT64"))
                    return "qw" + newName;
                if (type.Equals("EC_T_REAL"))
                    return "f" + newName;
                if (type.Equals("EC_T_CHAR"))
                    return "sz" + newName;
                return newName;
            }

            private static string FormatDataType(string name, uint bitSize)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Equals("BOOL"))
                        return "T_BIT";
                    if (name.Equals("BIT1"))
                        return "T_BIT";
                    if (name.Equals("BIT2"))
                        return "T_BIT:2";
                    if (name.Equals("BIT3"))
                        return "T_BIT:3";
                    if (name.Equals("BIT4"))
                        return "T_BIT:4";
                    if (name.Equals("BIT5"))
                        return "T_BIT:5";
                    if (name.Equals("BIT6"))
                        return "T_BIT:6";
                    if (name.Equals("BIT7"))
                        return "T_BIT:7";
                    if (name.Equals("BIT8"))
                        return "T_BIT:8";
                    if (name.Equals("SINT"))
                        return "EC_T_SBYTE";
                    if (name.Equals("INT"))
                        return "EC_T_SWORD";
                    if (name.Equals("DINT"))
                        return "EC_T_SDWORD";
                    if (name.Equals("LINT"))
                        return "EC_T_INT64";
                    if (name.Equals("USINT"))
                        return "EC_T_BYTE";
                    if (name.Equals("UINT"))
                        return "EC_T_WORD";
                    if (name.Equals("UDINT"))
                        return "EC_T_DWORD";
                    if (name.Equals("ULINT"))
                        return "EC_T_UINT64";
                    if (name.Equals("REAL"))
                        return "EC_T_FLOAT";
                    if (name.Equals("LREAL"))
                        return "EC_T_REAL";
                    if (name.StartsWith("STRING"))
                        return "EC_T_CHAR:" + (bitSize/8);
                    if (name.StartsWith("ARRAY") && name.EndsWith("OF BYTE"))
                        return "EC_T_BYTE:" + (bitSize/8);
                    if (name.StartsWith("ARRAY") && name.EndsWith("OF UINT"))
                        return "EC_T_WORD:" + (bitSize/16);
                    if (name.Equals("BYTE"))
                        return "EC_T_BYTE";
                    if (name.Equals("WORD"))
                        return "EC_T_WORD";
                    if (name.Equals("DWORD"))
                        return "EC_T_DWORD";
                    if (name.Equals("BITARR8"))
                        return "T_BIT:8";
                    if (name.Equals("BITARR16"))
                        return "T_BIT:16";
                    if (name.Equals("BITARR32"))
                        return "T_BIT:32";
                }
                if ((bitSize % 8) == 0)
                    return "EC_T_BYTE:" + (bitSize/8);
                return "T_BIT:" + bitSize;
            }
        }
    }
}
