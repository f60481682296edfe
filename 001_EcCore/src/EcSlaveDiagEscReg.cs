/*
 * Reads a block of a slave's ESC registers and decodes it into named entries and bit-field
 * sub-entries, using a register description loaded once from the embedded EscRegisters.xml
 * resource. Read fetches the raw bytes through the master unit, keeps them with the requested
 * offset, length and compact flag, and rebuilds Entries. The WriteEscReg overloads encode a new
 * value against those saved bytes and write it back at the item's address, so a successful Read
 * must come first. ReadEscRegister and WriteEscRegister pass raw bytes through with no decoding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
	public class EcSlaveDiagEscReg
	{
		private readonly EcSlave _slave;

		#region Public Members

		/// <summary>
		/// Raw bytes from the last successful Read, including the 16 spare bytes; the write methods
		/// encode new values against them.
		/// </summary>
		public byte[] Data { get; set; }
		/// <summary>
		/// Register address of Data[0]; subtracted from item offsets to index into Data.
		/// </summary>
		public uint Offset { get; set; }
		public uint Length { get; set; }
		public bool Compact { get; set; }
		/// <summary>
		/// Replaced as a whole on each successful Read; starts empty.
		/// </summary>
		public ReadOnlyCollection<Entry> Entries { get; set; }

		#endregion

		#region Constructor

		private EcSlaveDiagEscReg(EcSlave slave)
		{
			_slave = slave;
			Entries = new List<Entry>().AsReadOnly();
		}

		#endregion

		#region Reader

		/// <summary>
		/// Parses "value=name" pairs separated by ';', trimming both sides and skipping pieces
		/// without exactly one '='. Example: "0 = Off; 1 = On" gives Off with value "0" and On with
		/// value "1". A null string gives an empty list.
		/// </summary>
		private static List<EnumEntry> ReadEnumValue(string enumValue)
		{
			var list = new List<EnumEntry>();
			if (enumValue != null)
			{
				string[] allEnums = enumValue.Split(';');
				if (allEnums.Length > 0)
				{
					foreach (string enumm in allEnums)
					{
						string[] values = enumm.Split('=');
						if (values.Length == 2)
						{
							var enumEntry = new EnumEntry() { Name = values[1].Trim(), Value = values[0].Trim() };
							list.Add(enumEntry);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// With no enum text the decoded value is returned as is. With enum text the result is the
		/// position in the enum list of the entry whose value text equals the decoded value's
		/// string, or 0 when none matches: for "0=Off;1=On" a decoded 1 returns 1 and a decoded 5
		/// returns 0.
		/// </summary>
		private static object ReadValue(uint offset, byte[] escRegisters, uint itemOffset, uint subItemOffset, uint length, string type, string enumValue)
		{
			// itemOffset - offset turns the absolute register address into an index into the
			// buffer.
			object retVal = EcTypeConverter.ReadItemValue(escRegisters, itemOffset - offset, subItemOffset, length, type, false);

			if (!String.IsNullOrEmpty(enumValue))
			{
				List<EnumEntry> list = ReadEnumValue(enumValue);
				if (list != null)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].Value.Equals(retVal.ToString()))
						{
							return i;
						}
					}
					return 0;
				}
			}
			return retVal;
		}

		private static string ReadValueAsString(uint offset, byte[] escRegisters, uint itemOffset, uint subItemOffset, uint length, string type)
		{
			return EcTypeConverter.ReadItemValueAsString(escRegisters, itemOffset - offset, subItemOffset, length, type);
		}

		#endregion

		#region Entries

		public static EcSlaveDiagEscReg Create(EcSlave slave)
		{
			if (Logger.InternalError.AssertArgument((slave != null), "EcSlaveEscReg: slave is null!"))
			{
				return null;
			}

			return new EcSlaveDiagEscReg(slave);
		}

		/// <summary>
		/// Returns false without changing any saved state when the register read fails. Otherwise
		/// each known register start inside the range yields one entry with its sub-entries, and in
		/// non-compact mode every other byte yields a plain one-byte USINT entry.
		/// </summary>
		public bool Read(ushort offset, ushort length, bool compact)
		{
			// Some more addtional bytes just to be save. Maybe there are some items
			// which are not documented in an ET node.
			byte[] data = new byte[length + 16];

			if (!_slave.Device.MasterUnit.ReadSlaveRegister((ushort)(_slave.Address), offset, ref data))
			{
				return false;
			}

			// Save necessary fields
			Data = data;
			Offset = offset;
			Length = length;
			Compact = compact;

			var isrList = new List<Entry>();

			// data.Length is always greater than length, so the bound is offset + length. The
			// counter is wider than ushort, so it does not wrap at the top of the register space.
			for (uint i = offset; i < (offset + Math.Min(length, data.Length)); i++)
			{
				bool found = false;
				// The register table is cached after its first load, so scanning it for every byte
				// does not reread the XML.
				foreach (EscRegData.Item iitem in EscRegData.CreateItems())
				{
					if (iitem.Offset == i)
					{
						found = true;

						var entry = new Entry()
						{
							Parent = this,
							ByteOffset = iitem.Offset,
							BitLength = iitem.Length,
							Name = iitem.Name,
							Value = ReadValue(offset, data, iitem.Offset, 0, iitem.Length, iitem.Type, null),
							EnumValues = ReadEnumValue(iitem.Enum),
							ValueAsString = ReadValueAsString(offset, data, iitem.Offset, 0, iitem.Length, iitem.Type),
							Type = iitem.Type
						};
						isrList.Add(entry);

						int numReadOnlyItems = 0;
						foreach (EscRegData.SubItem subitem in iitem.SubItems)
						{
							// Sub-entries stop at the first sub item for which this check against
							// the requested length fails; the register's later sub items are left
							// out.
							if (((data.Length - 16) < ((iitem.Offset - offset + subitem.Offset + subitem.Length) / 8))) // -16 see above
							{
								break;
							}
							var isrSubEntry = new SubEntry()
							{
								Parent = entry,
								Bits = subitem.Bits,
								Name = subitem.Name,
								BitOffset = subitem.Offset,
								BitLength = subitem.Length,
								ReadOnly = subitem.ReadOnly,
								Value = ReadValue(offset, data, iitem.Offset, subitem.Offset, subitem.Length, subitem.Type, subitem.Enum),
								EnumValues = ReadEnumValue(subitem.Enum),
								ValueAsString = ReadValueAsString(offset, data, iitem.Offset, subitem.Offset, subitem.Length, subitem.Type),
								Type = subitem.Type
							};
							entry.SubEntries.Add(isrSubEntry);
							if (isrSubEntry.ReadOnly)
							{
								numReadOnlyItems++;
							}
						}
						// An entry is read-only only when all its sub items are; a register with
						// no sub items counts as read-only because 0 equals 0.
						entry.ReadOnly = iitem.SubItems.Count == numReadOnlyItems;

						// Skips the remaining bytes of a multi-byte register: a 4-byte register at
						// 0x10 has 32 bits, so i moves on by 3 and the loop's increment continues
						// at 0x14.
						uint numBytes = iitem.Length / 8;
						if (numBytes > 1)
						{
							i += (ushort)(numBytes - 1);
						}
						break;
					}
				}
				// In compact mode bytes that start no known register produce no entry.
				if (compact == false && found == false)
				{
					var entry = new Entry()
					{
						Parent = this,
						ByteOffset = i,
						BitLength = 8,
						Name = "",
						Value = ReadValue(offset, data, i, 0, 8, "USINT", ""),
						ValueAsString = ReadValueAsString(offset, data, i, 0, 8, "USINT"),
						Type = "USINT"
					};
					isrList.Add(entry);
				}
			}
			Entries = isrList.AsReadOnly();
			return true;
		}

		/// <summary>
		/// Needs the Data and Offset saved by the owning object's last Read; the new value is
		/// passed on in its string form.
		/// </summary>
		public bool WriteEscReg(Entry escRegEntry, object newValue)
		{
			return WriteEscRegValue(_slave, escRegEntry.Parent.Data, escRegEntry.Parent.Offset, escRegEntry.ByteOffset, 0, escRegEntry.BitLength, escRegEntry.Type, newValue.ToString());
		}

		public bool WriteEscReg(SubEntry escRegSubEntry, object newValue)
		{
			Entry escRegEntry = escRegSubEntry.Parent;
			return WriteEscRegValue(_slave, escRegEntry.Parent.Data, escRegEntry.Parent.Offset, escRegEntry.ByteOffset, escRegSubEntry.BitOffset, escRegSubEntry.BitLength, escRegSubEntry.Type, newValue.ToString());
		}

		private static bool WriteEscRegValue(EcSlave slave, byte[] escRegisters, uint escRegOffset, uint itemOffset, uint subItemOffset, uint length, string type, string newValue)
		{
			// The converter encodes the value against the saved bytes; a null result means nothing
			// is written and false is returned.
			byte[] data = EcTypeConverter.WriteItemValue(escRegisters, itemOffset - escRegOffset, subItemOffset, length, type, newValue);
			if (data != null)
			{
				uint addr = itemOffset;
				// Sub-items at bit 8 or above move the target address by whole bytes: a bit offset
				// of 10 adds 1, while offsets 0 to 7 keep the item's own address.
				if (subItemOffset >= 8) // if we got bits, we add an adapted offset to the address
				{
					uint tmpSubItemOffset = subItemOffset / (uint)8;
					addr += tmpSubItemOffset;
				}

				if (slave.Device.MasterUnit.WriteSlaveRegister((ushort)(slave.Address), (ushort)addr, data))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads dataSize raw bytes at the given register offset into a new buffer, without
		/// touching Data or Entries.
		/// </summary>
		public bool ReadEscRegister(ushort wRegisterOffset, uint dataSize, out byte[] data)
		{
			data = new byte[dataSize];
			return _slave.Device.MasterUnit.ReadSlaveRegister((ushort)_slave.Address, wRegisterOffset, ref data);
		}

		public bool WriteEscRegister(ushort wRegisterOffset, byte[] data)
		{
			return _slave.Device.MasterUnit.WriteSlaveRegister((ushort)_slave.Address, wRegisterOffset, data);
		}

		#endregion

		#region Internal class

		/// <summary>
		/// In-memory form of the register description; Item is one register and SubItem one bit
		/// field of its table.
		/// </summary>
		internal class EscRegData
		{
			public class Item
			{
				public string Name;
				public string Enum;
				public uint Offset;
				public uint Length;
				public string Type;
				public List<SubItem> SubItems;
			}

			public class SubItem
			{
				public string Name;
				public string Enum;
				public uint Offset;
				public uint Length;
				public string Type;
				public string Bits;
				public string Ecat;
				public string Pdi;
				public string ResetValue;

				/// <summary>
				/// False when either access string is missing; otherwise true only when neither the
				/// Ecat nor the Pdi string contains "w". Ecat "r" with Pdi "r" gives true; Ecat "r"
				/// with Pdi "rw" gives false.
				/// </summary>
				public bool ReadOnly
				{
					get
					{
						if (String.IsNullOrEmpty(Ecat) || String.IsNullOrEmpty(Pdi))
						{
							return false;
						}
						return ((Ecat.IndexOf("w") == -1) && (Pdi.IndexOf("w") == -1));
					}
				}
			}

			#region Data
			
			/// <summary>
			/// Shared cache filled by the first CreateItems call that finds the resource.
			/// </summary>
			private static List<Item> _items;
			public static List<Item> CreateItems()
			{
				if (_items != null)
				{
					return _items;
				}

				// With the resource missing, null is returned and nothing is cached, so a later
				// call tries again.
				Stream stream = EcResourcesHelper.GetEmbeddedResourceStream("Others", "EscRegisters.xml");
				if (stream == null)
				{
					return null;
				}

				var itemList = new List<Item>();

				try
				{
					using (XmlReader xmlFile = XmlReader.Create(stream))
					{
						xmlFile.MoveToContent();

						Item item = null;
						SubItem subItem = null;

						// last read node
						string lastKey = null;

						// Streaming parse: a register element starts a new Item, a table element
						// starts a new SubItem on the current Item, and any other element name is
						// remembered as the key for the next text node.
						while (xmlFile.Read())
						{
							if (xmlFile.NodeType == XmlNodeType.Element)
							{
								if (xmlFile.Name.Equals("register"))
								{
									item = new Item();
									item.SubItems = new List<SubItem>();
									itemList.Add(item);
								}
								else if (xmlFile.Name.Equals("table"))
								{
									subItem = new SubItem();

									if (item != null)
									{
										item.SubItems.Add(subItem);

										// A copy attribute names the offset of an earlier
										// register; the current register then shares that
										// register's SubItems list object in place of its own.
										string copyAttribute = xmlFile.GetAttribute("copy");
										if (!String.IsNullOrEmpty(copyAttribute))
										{
											uint offset = (uint)EcTypeConverter.ConvertNum(copyAttribute, false);

											// it assumed that the table which should be copied is defined previously!
											// search register with given offset. copy subitems and clear the reference!
											foreach (Item anItem in itemList)
											{
												if (anItem.Offset == offset)
												{
													item.SubItems = anItem.SubItems;
													break;
												}
											}
										}
									}
								}
								else
								{
									lastKey = xmlFile.Name;
								}
							}
							else if (xmlFile.NodeType == XmlNodeType.Text)
							{
								// The text is offered to both the current register and the current
								// sub item, and each updater ignores keys it does not handle.
								// Clearing the key afterwards means only the first text node after
								// an element is used.
								if (lastKey != null)
								{
									if (item != null)
									{
										UpdateItem(lastKey, xmlFile.Value, item);
									}
									if (subItem != null)
									{
										UpdateSubItem(lastKey, xmlFile.Value, subItem);
									}
								}
								lastKey = null;
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A parse error is logged, and the items read up to that point are still
					// cached and returned.
					Logger.InternalError.Assert(false, ex.Message);
				}

				_items = itemList;

				return _items;
			}

			private static void UpdateItem(string lastKey, string xmlReaderValue, Item item)
			{
				if (lastKey.Equals("name"))
				{
					item.Name = xmlReaderValue;
				}
				else if (lastKey.Equals("enum"))
				{
					item.Enum = xmlReaderValue;
				}
				else if (lastKey.Equals("offset"))
				{
					item.Offset = (uint)EcTypeConverter.ConvertNum(xmlReaderValue, false);
				}
				else if (lastKey.Equals("length"))
				{
					// the xml file defines length in Bytes! 
					// we have to recalc it into bits! that's the way how we made the implementation ...
					item.Length = (uint)EcTypeConverter.ConvertNum(xmlReaderValue, false) * 8; // (in bytes)
					// Example: a length of 2 becomes 16 bits, and the type is derived from that
					// bit count.
					item.Type = EcTypeConverter.GenerateTypeByLength(item.Length);
				}
			}

			private static void UpdateSubItem(string lastKey, string xmlReaderValue, SubItem subItem)
			{
				// A single bit such as "3" gives offset 3 and length 1 as USINT; a range "7:4"
				// gives offset 4 and length 7 - 4 + 1 = 4, with the type derived from 4 bits.
				if (lastKey.Equals("bit"))
				{
					subItem.Bits = xmlReaderValue;
					subItem.Offset = 0;
					subItem.Length = 1;
					subItem.Type = "USINT";
					if (subItem.Bits.IndexOf(':') != -1)
					{
						string bits1 = subItem.Bits.Substring(0, subItem.Bits.IndexOf(':'));
						string bits2 = subItem.Bits.Substring(subItem.Bits.IndexOf(':') + 1);
						subItem.Offset = (uint)EcTypeConverter.ConvertNum(bits2, false);
						subItem.Length = ((uint)EcTypeConverter.ConvertNum(bits1, false) - (uint)EcTypeConverter.ConvertNum(bits2, false)) + 1;
						subItem.Type = EcTypeConverter.GenerateTypeByLength(subItem.Length);
					}
					else
					{
						subItem.Offset = (uint)EcTypeConverter.ConvertNum(subItem.Bits, false);
					}
				}
				else if (lastKey.Equals("description"))
				{
					subItem.Name = xmlReaderValue;
				}
				else if (lastKey.Equals("enum"))
				{
					subItem.Enum = xmlReaderValue;
				}
				else if (lastKey.Equals("ecat"))
				{
					subItem.Ecat = xmlReaderValue;
				}
				else if (lastKey.Equals("pdi"))
				{
					subItem.Pdi = xmlReaderValue;
				}
				else if (lastKey.Equals("resetValue"))
				{
					subItem.ResetValue = xmlReaderValue;
				}
			}

			#endregion
		}

		public class Entry
		{
			/// <summary>
			/// Owning reader; the write methods take Data and Offset from it.
			/// </summary>
			internal EcSlaveDiagEscReg Parent { get; set; }
			public string Name { get; set; }
			public string Type { get; set; }
			public uint ByteOffset { get; set; }
			public uint BitLength { get; set; }
			public bool ReadOnly { get; set; }
			/// <summary>
			/// The decoded raw value for entries built by Read; for sub entries with enum text it
			/// holds the enum position instead.
			/// </summary>
			public object Value { get; set; }
			public string ValueAsString { get; set; }
			public List<EnumEntry> EnumValues { get; set; }
			public List<SubEntry> SubEntries { get; private set; }

			public Entry()
			{
				EnumValues = new List<EnumEntry>();
				SubEntries = new List<SubEntry>();
			}
		}

		public class SubEntry
		{
			/// <summary>
			/// Parent entry, which supplies the byte offset and the owning reader for writes.
			/// </summary>
			internal Entry Parent { get; set; }
			public string Name { get; set; }
			public string Bits { get; set; }
			public string Type { get; set; }
			/// <summary>
			/// Bit offset within the parent register, counted from its first byte.
			/// </summary>
			public uint BitOffset { get; set; }
			public uint BitLength { get; set; }
			public bool ReadOnly { get; set; }
			public object Value { get; set; }
			public string ValueAsString { get; set; }
			public List<EnumEntry> EnumValues { get; set; }

			public SubEntry()
			{
				EnumValues = new List<EnumEntry>();
			}
		}

		public class EnumEntry
		{
			public string Name { get; set; }
			public string Value { get; set; }

			/// <summary>
			/// Returns the name, so lists of enum values display names rather than the stored value
			/// text.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
		}
		#endregion
	}
}
