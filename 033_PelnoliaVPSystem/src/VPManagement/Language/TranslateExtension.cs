/*
 * Turns a numeric text id into a one-way WPF binding, so XAML can show localized text that follows
 * language changes. ProvideValue wraps a private source object in a Binding on its Value property.
 * That source fetches the text item once from the global language manager. It picks the text,
 * tooltip or tooltip caption according to Kind. It re-raises Value whenever the item reports any
 * property change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    [MarkupExtensionReturnType(typeof(string))]
    public class TranslateExtension : MarkupExtension
    {
        #region public props

        [ConstructorArgument("id")]
        public int Id { get; set; }


        [ConstructorArgument("kind")]
        public EVPKind Kind { get; set; }

        //specifies the original text as fallback if language setting is different as the one you develop in
        [ConstructorArgument("fallbackValue")]
        public string FallbackValue { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// Gives Id 0, Kind Text and no fallback, so XAML can create the extension without
        /// arguments and then set the properties.
        /// </summary>
        public TranslateExtension():this(0){
        }

        public TranslateExtension(int id, EVPKind? kind = null, string fallbackValue = null)
        {
            this.Id = id;
            // A missing kind falls back to Text, the same as the enum's default member.
            this.Kind = kind == null ? EVPKind.Text : kind.Value;
            this.FallbackValue = fallbackValue;
        }

        #endregion
        
        #region MarkupExtension Overrides

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A new source object is created for each use of the extension, so each target gets
            // its own item lookup and change subscription.
            var b = new Binding("Value")
                        {
                            Source = new VPLanguageBinding(this.Id, this.Kind, this.FallbackValue),
                            Mode = BindingMode.OneWay,
                        };
            // On a dependency property target this yields the live binding expression rather than
            // a fixed string.
            return b.ProvideValue(serviceProvider);
        }

        #endregion
        
        #region nested
        /// <summary>
        /// VPLanguageBinding
        /// </summary>
        private sealed class VPLanguageBinding : INotifyPropertyChanged
        {
            private readonly EVPKind _kind;
            private readonly VPLanguageTextItem _languageTextItem;
            private readonly string _fallbackValue;

            public string Value
            {
                get
                {
                    // The fallback applies only to ids the manager could not find. Without one, id
                    // 5 with Kind ToolTip yields the item's placeholder "Tooltip [ID:5]".
                    if (_languageTextItem.IsNonExisting && _fallbackValue != null)
                    {
                        return _fallbackValue;
                    }
                    switch (_kind)
                    {
                        case EVPKind.ToolTip:
                            return _languageTextItem.Tooltip;
                        case EVPKind.ToolTipCaption:
                            return _languageTextItem.TooltipCaption;

                        default:
                            return _languageTextItem.Text;
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public VPLanguageBinding(int id, EVPKind kind, string fallbackValue){

                _kind = kind;
                // The lookup happens once, so the source keeps watching this same item instance
                // afterwards.
                _languageTextItem = VPGlobalLanguageManager.Instance[id];
                _fallbackValue = fallbackValue;

                // The weak event manager lets this source be collected while the item lives on,
                // and the empty name subscribes to every property change.
                PropertyChangedEventManager.AddHandler(_languageTextItem, LanguageItemChanged, string.Empty);
            }

            /// <summary>
            /// Every item change is reported as a Value change, so the binding reads Value again
            /// and applies the kind selection anew.
            /// </summary>
            void LanguageItemChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs){

                //just update our value
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
        
        /// <summary>
        /// extension type
        /// </summary>
        public enum EVPKind{
            /// <summary>
            /// Text - type
            /// </summary>
            Text,
            /// <summary>
            /// ToolTip - type (e.g.: want to get ToolTipText)
            /// </summary>
            ToolTip,
            /// <summary>
            /// ToolTipCaption - type (e.g.: want to get ToolTipCaptionText)
            /// </summary>
            ToolTipCaption
        }

        #endregion
    }
}
