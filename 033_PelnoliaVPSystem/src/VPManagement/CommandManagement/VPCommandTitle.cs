/*
 * Holds a command's caption, tooltip and image, either as numeric ids or as literal text and a
 * path. Each setter returns early when the value is unchanged and otherwise raises PropertyChanged
 * with the property's name, so bindings refresh only on real changes.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Runtime.CompilerServices;

    public sealed class VPCommandTitle : VPCommandPropertyChanged, IVPCommandTitle
    {
         private int _captionId;
         private int _toolTipId;
         private int _imageId;
         private string _caption;
         private string _tooltipText;
         private string _imagePath;

        /// <summary>
        /// VPCommand.Caption resolves values above zero through the language manager; zero or
        /// negative ids, such as a separator's -10, fall back to the literal caption.
        /// </summary>
        public int CaptionId
         {
             get { return _captionId; }
             set
             {
                 if (_captionId == value)
                 {
                    return;
                 }
                 _captionId = value;
                 RaisePropertyChanged("CaptionId");
             }
         }
         public int ToolTipId
         {
             get { return _toolTipId; }
             set
             {
                 if (_toolTipId == value)
                 {
                    return;
                 }
                 _toolTipId = value;
                 RaisePropertyChanged("ToolTipId");
             }
         }
         public int ImageId
         {
             get { return _imageId; }
             set
             {
                 if (_imageId == value)
                 {
                    return;
                 }
                 _imageId = value;
                 RaisePropertyChanged("ImageId");
             }
         }
         [Obsolete("use the CaptionId memeber")]
         public string Caption
         {
             get { return _caption; }
             set
             {
                 // string.Equals compares ordinally here, and null and empty differ, so switching
                 // between them still notifies.
                 if (string.Equals(_caption, value))
                 {
                    return;
                 }
                 _caption = value;
                 RaisePropertyChanged("Caption");
             }
         }
         [Obsolete("use the CaptionId memeber")]
         public string TooltipText
         {
             get { return _tooltipText; }
             set
             {
                 if (string.Equals(_tooltipText, value))
                 {
                    return;
                 }
                 _tooltipText = value;
                 RaisePropertyChanged("TooltipText");
             }
         }
         /// <summary>
         /// Read when VPCommandItemUi builds its image, once per wrapper.
         /// </summary>
         [Obsolete("use the CaptionId memeber")]
         public string ImagePath
         {
             get { return _imagePath; }
             set
             {
                 if (string.Equals(_imagePath, value))
                 {
                    return;
                 }
                 _imagePath = value;
                 RaisePropertyChanged("ImagePath");
             }
         }
         /// <summary>
         /// Plain property without notification, separate from the command's own HasLabel.
         /// </summary>
         public bool HasLabel { get; set; }
    }
}
