/*
 * Defines a WPF command that runs a delegate and carries its display data: identifier, title,
 * placement flags, UI states and key binding. Its behavior depends on which constructor is used: a
 * plain delegate, an execute delegate with an optional can-execute evaluator, or an executer
 * provider whose two methods become those delegates. Execute prefers the two-argument delegate
 * over the plain one, and CanExecute is true when no evaluator is set. The obsolete members derive
 * captions, labels and a lazily built image from Title.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Language;
    using VPObjects;
    using VPTypes.Interfaces;

    public class VPCommand : VPCommandPropertyChanged, IVPCommand, IVPRequeriableCommand
    {
        private EventHandler _internalCanExecuteChanged;
        private Action<IVPCommand, object> _methodToExecute;
        private readonly Action<object> _simpleMethodToExecute;
        private Func<IVPCommand, object, bool> _canExecuteEvaluator;
        private IVPCommandExecuteProvider _executer;
        private IVPItem _businessObject;

        public bool Enable { get; set; } = true;

        /// <summary>
        /// Each handler is added both to a private list and to CommandManager.RequerySuggested. It
        /// therefore fires on a global WPF requery and also when RaiseCanExecuteChanged targets
        /// just this command.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
              _internalCanExecuteChanged += value;
              CommandManager.RequerySuggested += value;
            }
            remove
            {
              _internalCanExecuteChanged -= value;
              CommandManager.RequerySuggested -= value;
            }
        }

        public IVPCommandIdentifier Identifier { get; set; }
        public IVPCommandTitle Title { get; set; }
        public IVPCommandUiPlacement UiPlacement { get; set; }
        public IVPCommandUiStates UiStates { get; set; }
        public IVPCommandKeyBinding InputBinding { get; set; }
        public string NextCommand { get; set; }
        public string NextCommandParameter { get; set; }
        public string NextCommandTarget { get; set; }
        public object ActivParameters { get; set; }
        private string _parameter;
        /// <summary>
        /// Falls back to Identifier.Name while no parameter text is set or it is empty; assigning
        /// the current value raises no notification.
        /// </summary>
        [Obsolete("use the class Identifier and member Name")]
        public string Parameter
        {
          get
          {
             if (string.IsNullOrEmpty(_parameter))
             {
                return Identifier.Name;
             }
             return _parameter;
          }
          set
          {
            if (string.Equals(_parameter, value))
            {
              return;
            }
            _parameter = value;
            RaisePropertyChanged("Parameter");
          }
        }
        public string CommandToggleContext { get; set; }
        /// <summary>
        /// A non-null provider replaces both delegates with its methods; assigning null keeps
        /// whatever delegates were set before.
        /// </summary>
        public IVPCommandExecuteProvider CommandExecuter
        {
            get { return _executer; }
            set 
            {
                _executer = value;
                if (_executer != null)
                {
                    _methodToExecute = _executer.ExecuteCommand;
                    _canExecuteEvaluator = _executer.CanExecuteCommand;
                }
            }
        }

        public IVPItem BusinessObject
        {
            get { return _businessObject; }
            set
            {
                if (_businessObject == value)
                {
                    return;
                }

                _businessObject = value;
                RaisePropertyChanged("BusinessObject");
            }
        }
        
        public VPCommand(Action execute) : this(p => execute())
        {
        }

        public VPCommand(Action<object> simpleMethodToExecute)
        {
            _simpleMethodToExecute = simpleMethodToExecute;
            InitializeProerties();
        }

        public VPCommand(Action<IVPCommand, object> methodToExecute, Func<IVPCommand, object, bool> canExecuteEvaluator)
        {
            _methodToExecute = methodToExecute;
            _canExecuteEvaluator = canExecuteEvaluator;
            InitializeProerties();
        }

        /// <summary>
        /// A null provider leaves both delegates unset, so until CommandExecuter is assigned the
        /// command does nothing and reports that it can execute.
        /// </summary>
        public VPCommand(IVPCommandExecuteProvider executer)
        {
            if (executer != null)
            {
                _methodToExecute = executer.ExecuteCommand;
                _canExecuteEvaluator = executer.CanExecuteCommand;
            }
            InitializeProerties();
        }

        public VPCommand(Action<IVPCommand, object> methodToExecute)
        {
            _methodToExecute = methodToExecute;
            InitializeProerties();
        }

        protected VPCommand(string imgSource)
        {
            InitializeProerties();
            Title.ImagePath = imgSource;
        }

        /// <summary>
        /// Every command gets its own part objects; the key binding is handed this command as the
        /// target its KeyBinding will invoke.
        /// </summary>
        private void InitializeProerties()
        {
            this.Identifier = new VPCommandIdentifier();
            this.Title = new VPCommandTitle();
            this.UiPlacement = new VPCommandUiPlacement();
            this.UiStates = new VPCommandUiStates();
            this.InputBinding = new VPCommandKeyBinding(this);
        }

        public void Dispose()
        {
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Only the evaluator decides; Enable and UiStates are not read here.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_canExecuteEvaluator != null)
            {
                return _canExecuteEvaluator(this, parameter);
            }
            return true;
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        /// <summary>
        /// Reaches only handlers added through CanExecuteChanged, without a global requery. The
        /// handler is read into a local so an unsubscribe between the check and the call cannot
        /// make it null.
        /// </summary>
        void IVPRequeriableCommand.RaiseCanExecuteChanged()
        {
            var handler = _internalCanExecuteChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// With both delegates set, the two-argument one runs; with neither, nothing happens.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_methodToExecute != null)
            {
                _methodToExecute(this, parameter);
            }
            else if (_simpleMethodToExecute != null)
            {
                _simpleMethodToExecute(parameter);
            }
        }

        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Clears Enable, visibility and the menu, context-menu, tree and quick-command flags; the
        /// project, catalog and property-tree toolbar flags keep their values.
        /// </summary>
        public virtual void DisableComplete()
        {
            Enable = false;
            UiStates.IsVisible = false;
            UiPlacement.IsMainMenu = false;
            UiPlacement.IsContextMenu = false;
            UiPlacement.IsTree = false;
            UiPlacement.IsMainQuickCommand = false;
            UiPlacement.IsQuickCommand = false;
        }

        public void UpdateLanguage()
        {
        }

        /// <summary>
        /// Creates a plain VPCommand from the plain delegate or else the executer, copies both
        /// delegates, then copies each writable public property by name through reflection.
        /// Properties found only on a subclass are skipped, and values such as Title and
        /// InputBinding become shared with the original rather than duplicated. A non-null
        /// CommandExecuter reapplies its methods over the copied delegates when its setter runs in
        /// the loop. Parameter stores its computed value, so an empty one becomes Identifier.Name.
        /// ActivParameters is cleared last when requested.
        /// </summary>
        public IVPCommand Clone(bool withoutActiveParameter)
        {
            var thisProps = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty);
            var newCommand = _simpleMethodToExecute != null ? new VPCommand(_simpleMethodToExecute) : new VPCommand(CommandExecuter);
            newCommand._methodToExecute = _methodToExecute;
            newCommand._canExecuteEvaluator = _canExecuteEvaluator;
            var newCommandProperties = newCommand.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty);
            foreach (var writeablePropertyInfo in thisProps.Where(p => p.CanWrite))
            {
                newCommandProperties.FirstOrDefault(p => p.Name.Equals(writeablePropertyInfo.Name))?.SetValue(newCommand, writeablePropertyInfo.GetValue(this));
            }

            if (withoutActiveParameter)
            {
                newCommand.ActivParameters = null;
            }

            return newCommand;
        }

        public override string ToString()
        {
            // For Name Save, Id 5 and no parameter text this yields [NAME:Save, ID:5,
            // PARAMETER:Save], because Parameter falls back to the name.
            return string.Format("[NAME:{0}, ID:{1}, PARAMETER:{2}]", Identifier.Name, Identifier.Id, Parameter);
        }

        VPCommandItemUi _itemUi;
        public string AutomationId => Identifier.Name;

        /// <summary>
        /// Built on first read and then reused.
        /// </summary>
        [Obsolete("use the command self")]
        public VPCommandItemUi ItemUI => _itemUi ?? (_itemUi = new VPCommandItemUi(this));

        /// <summary>
        /// A positive CaptionId is looked up in the global language manager; otherwise the literal
        /// Title.Caption is used, and when that is empty the ToString text. The setter discards the
        /// value; VPCommandHeader overrides it to keep one.
        /// </summary>
        [Obsolete("use the Title property")]
        public virtual string Caption
        {
            get { return Title.CaptionId > 0 ? VPGlobalLanguageManager.Instance.GetText(Title.CaptionId) : (!string.IsNullOrEmpty(Title.Caption) ? Title.Caption : this.ToString()); }
            set { }
        }

        public bool HasLabel { get; set; }

        /// <summary>
        /// Uses the command's own HasLabel, not Title.HasLabel, and is empty when it is false.
        /// </summary>
        [Obsolete("use the Title property")]
        public string Label => HasLabel ? Caption : string.Empty;

        [Obsolete("use the Title property")]
        public string MenuCaption => this.Caption;

        [Obsolete("use the command self")]
        public object MenuUiCommand => this;

        /// <summary>
        /// ImageSource reads Title on each call, while ImageObject is built once and cached, so a
        /// later ImagePath change does not reach an existing image.
        /// </summary>
        public class VPCommandItemUi
        {
            private readonly VPCommand _command;
            private Image _imageObject;

            private VPCommandItemTree _itemTree;
            [Obsolete("use the command self")]
            public VPCommandItemTree ItemTree => _itemTree ?? (_itemTree = new VPCommandItemTree(_command));

            public string ImageSource => _command.Title.ImagePath;
            public Image ImageObject
            {
                get
                {
                    return _imageObject ?? (_imageObject = CreateImageObject());
                }
                set
                {
                    _imageObject = value;
                }
            }

            public VPCommandItemUi(VPCommand command)
            {
                _command = command;
            }

            /// <summary>
            /// Without an image path this returns the field, which is still null when reached from
            /// the getter, so later reads try again. UriSource must be set between BeginInit and
            /// EndInit, and relative paths are accepted.
            /// </summary>
            private Image CreateImageObject()
            {
                if (string.IsNullOrEmpty(_command.Title.ImagePath))
                {
                    return _imageObject;
                }

                Image img = new Image() { Width = 16, Height = 16 };
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(_command.Title.ImagePath, UriKind.RelativeOrAbsolute);

                bitmapImage.EndInit();

                img.Source = bitmapImage;
                return img;
            }
            public class VPCommandItemTree
            {
                private readonly VPCommand _command;
                public bool IsSelected { get; set; }
                public bool IsExpanded { get; set; }
                public string AutomationId => _command.Identifier.Name;

                public VPCommandItemTree(VPCommand command)
                {
                    _command = command;
                }
            }
        }
    }

    /// <summary>
    /// Typed overloads box the argument and forward to the object versions; they add overloads
    /// rather than override, so calls made through the base type take object.
    /// </summary>
    public class VPCommand<T> : VPCommand
    {
        public VPCommand(Action<IVPCommand, object> methodToExecute, Func<IVPCommand, object, bool> canExecuteEvaluator) : base(methodToExecute, canExecuteEvaluator)
        {
        }

        public bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }

        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }
    }
}
