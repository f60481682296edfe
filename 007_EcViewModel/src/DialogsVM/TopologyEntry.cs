/*
 * Describes one slave node in a topology view: its address, name, image and ENI slave, plus a
 * lazily created list of its port rows.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using EcCore;
using EcEniEngine;
using EcViewResources;

namespace EcViewModel.DialogsVM
{
	public class TopologyEntry : ViewModelBase
	{
		public uint Address { get; set; }
		public string Name { get; set; }
		public BitmapImage Image { get; set; }
		public EcEniSlave EniSlave { get; set; }

		private ObservableCollection<Ports> _portList;

		public ObservableCollection<Ports> PortList
		{
			// Created on first read, so the getter never returns null.
			get { return _portList ?? (_portList = new ObservableCollection<Ports>()); }
		}

		public bool IsSubDevice { get; set; }
		public bool IsRootSlave { get; set; }

		private bool _isExpanded = true;
		public bool IsExpanded
		{
			get { return _isExpanded; }
			// Defaults to expanded and raises no change notification.
			set { _isExpanded = value; }
		}
	}
}
