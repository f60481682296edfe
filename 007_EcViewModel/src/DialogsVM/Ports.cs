/*
 * Describes one port row under a topology entry: its name, number and type, the slave connected to
 * it, and the text color, font weight and images the view shows for it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EcCore;
using EcEniEngine;
using EcViewResources;

namespace EcViewModel.DialogsVM
{
	public class Ports : ViewModelBase
	{
		private FontWeight _fontWeight;
		private string _connectedSlaveName;
		private uint _connectedSlaveAddress;
		/// <summary>
		/// Each instance starts black and creates its own brush.
		/// </summary>
		private Brush _textColor = new SolidColorBrush(Colors.Black);
		/// <summary>
		/// Each instance fetches the arrow icon from the icon manager once, at construction.
		/// </summary>
		private readonly BitmapImage _arrowImg = EcIconManager.Instance["arrow.png"];
		public string PortName { get; set; }
		public uint PortNumber { get; set; }
		public EcSlave.SlavePort.PortType Type { get; set; }

		public string ConnectedSlaveName
		{
			get { return _connectedSlaveName; }
			set
			{
				// These two setters always notify, even for an unchanged value, unlike TextColor
				// and FontWeight.
				_connectedSlaveName = value;
				OnPropertyChanged("ConnectedSlaveName");
			}
		}

		public uint ConnectedSlaveAddress
		{
			get { return _connectedSlaveAddress; }
			set
			{
				_connectedSlaveAddress = value;
				OnPropertyChanged("ConnectedSlaveAddress");
			}
		}

		public bool ConnectedSlaveIsSubDevice { get; set; }
		/// <summary>
		/// Back link to the entry whose PortList holds this row.
		/// </summary>
		public TopologyEntry Parent { get; set; }
		public BitmapImage PortImage { get; set; }
		public BitmapImage Arrow { get { return _arrowImg; } }

		public Brush TextColor
		{
			get { return _textColor; }
			set
			{
				if (Equals(_textColor, value)) return;
				_textColor = value;
				OnPropertyChanged("TextColor");
			}
		}


		public FontWeight FontWeight
		{
			get { return _fontWeight; }
			set
			{
				if (Equals(_fontWeight, value)) return;
				_fontWeight = value;
				OnPropertyChanged("FontWeight");
			}
		}
	}
}
