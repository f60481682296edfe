/*
 * Describes one error entry attached to an item's info object: number, description, source
 * location, message text and an error icon taken from the owner. The message can be produced by
 * two caller-supplied text builders fed with lists of numeric codes. When either builder is set
 * and its list is non-empty, every read of Message rebuilds the text instead of returning the
 * stored value. Setters raise property changes, and those that affect the shown text also raise a
 * change for TreeItems. The icon is built lazily from the owner's ErrorImageSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPItemUIErrorInfo : VPObject, IVPItemUIErrorInfo
    {
        private Image _imageObject;
        private int _number;
        private string _description;
        private string _source;
        private int _line;
        private int _column;
        private string _message;
        private Func<List<int>, string> _createLanguageIndependentErrorText;
        private Func<List<int>, string> _createLanguageIndependentCompilerErrorText;
        private List<int> _languageIndependentErrorNumbers = new List<int>();
        private List<int> _languageIndependentCompilerErrorNumbers = new List<int>();

        public IVPItemUIInfo Owner { get; set; }

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        public string Message
        {
            get
            {
                // Rebuilds when a builder is non-null and its list is non-empty, otherwise returns
                // the stored text. The rebuilt text overwrites _message, so a value set earlier is
                // lost while either condition holds.
                if ((CreateLanguageIndependentCompilerErrorText != null && LanguageIndependentCompilerErrorNumbers.Any()) ||
                    (CreateLanguageIndependentErrorText != null && LanguageIndependentErrorNumbers.Any()))
                {
                    _message = CreateNewMessageText();
                }
                return _message;
            }
            set
            {
                // Raises both Message and the TreeItems name; nameof yields just "TreeItems".
                _message = value;
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(IVPTreeItemExtension.TreeItems));
            }
        }

        public Func<List<int>, string> CreateLanguageIndependentErrorText
        {
            get => _createLanguageIndependentErrorText;
            set
            {
                // Changing a builder changes what Message returns, so a Message change is raised
                // even though _message itself is untouched.
                _createLanguageIndependentErrorText = value;
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(IVPTreeItemExtension.TreeItems));
            }
        }

        public Func<List<int>, string> CreateLanguageIndependentCompilerErrorText
        {
            get => _createLanguageIndependentCompilerErrorText;
            set
            {
                _createLanguageIndependentCompilerErrorText = value;
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(IVPTreeItemExtension.TreeItems));
            }
        }

        /// <summary>
        /// Replacing or mutating these lists raises no notification; Message picks up the new
        /// numbers on its next read.
        /// </summary>
        public List<int> LanguageIndependentErrorNumbers
        {
            get => _languageIndependentErrorNumbers;
            set => _languageIndependentErrorNumbers = value;
        }

        public List<int> LanguageIndependentCompilerErrorNumbers
        {
            get => _languageIndependentCompilerErrorNumbers;
            set => _languageIndependentCompilerErrorNumbers = value;
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(IVPTreeItemExtension.TreeItems));
            }
        }

        public Image ImageObject
        {
            get
            {
                // If Owner or its ErrorImageSource is missing, nothing is created and null is
                // returned; the next read tries again.
                if (_imageObject == null)
                {
                    CreateImageObject();
                }
                return _imageObject;
            }
        }

        public string Source
        {
            get => _source;
            set
            {
                _source = value;
                OnPropertyChanged(nameof(Source));
            }
        }

        public int Line
        {
            get => _line;
            set
            {
                _line = value;
                OnPropertyChanged(nameof(Line));
            }
        }

        public int Column
        {
            get => _column;
            set
            {
                _column = value;
                OnPropertyChanged(nameof(Column));
            }
        }

        public bool IsGenericInfo { get; set; }

        public VPItemUIErrorInfo(IVPItemUIInfo owner) : base()
        {
            Owner = owner;
        }

        protected override void OnDispose()
        {
            Owner = null;
            base.OnDispose();
        }

        void IVPItemUIErrorInfo.OnDispose()
        {
            OnDispose();
        }

        public void Copy(IVPItemUIErrorInfo source)
        {
            // Copies only these five values; message, builders, code lists and IsGenericInfo are
            // left as they are. Each assignment goes through its setter and raises the matching
            // notifications.
            Number = source.Number;
            Description = source.Description;
            Source = source.Source;
            Line = source.Line;
            Column = source.Column;
        }

        private void CreateImageObject()
        {
            if (Owner == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(Owner.ErrorImageSource))
            {
                return;
            }

            // Same fixed 16×16 size as the item icons, loaded from the owner's error image path.
            _imageObject = new Image { Width = 16, Height = 16 };
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(Owner.ErrorImageSource, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            _imageObject.Source = bitmap;
        }
        private string CreateNewMessageText() 
        {
            // Compiler text comes first, then the general text, joined by CRLF only when both are
            // non-empty. Example: "X" and "Y" give "X\r\nY"; "" and "Y" give "Y"; with an empty
            // general list only "X" is returned.
            string newMessageText = "";

            if (CreateLanguageIndependentCompilerErrorText != null && LanguageIndependentCompilerErrorNumbers.Any())
            {
                newMessageText += CreateLanguageIndependentCompilerErrorText(LanguageIndependentCompilerErrorNumbers);
            }
            if (CreateLanguageIndependentErrorText != null && LanguageIndependentErrorNumbers.Any())
            {
                var singleErrorText = CreateLanguageIndependentErrorText(LanguageIndependentErrorNumbers);
                if (!string.IsNullOrEmpty(newMessageText) && !string.IsNullOrEmpty(singleErrorText))
                {
                    newMessageText += "\r\n";
                }
                newMessageText += singleErrorText;
            }
            return newMessageText;
        }
    }
}
