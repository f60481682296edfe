/*
 * Builds two menu groups of checkable commands from lists held by singleton managers: one command
 * per theme from the binding manager's theme manager, and one per language from the language
 * manager. Each entry is checked when it matches the current theme or the active language at the
 * moment of construction. These executers do not handle clicks themselves. Theme commands are
 * given the child executer passed in, and language commands are given the language manager
 * instance, so both ExecuteCommand overrides only raise a debug failure if they are ever reached.
 * Each command also receives this executer's CommandGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPCommandImpl.Commands;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
	public class VPThemeMenuCommandExecuter : VPSystemCommandExecuter
	{
        /// <summary>
        /// Same main-menu filter as the other executers. Every theme entry sets IsMainMenu, so the
        /// whole list passes.
        /// </summary>
        public new IEnumerable<IVPCommand> MainMenuCommands
		{
			get
			{
                if (Commands == null)
                    return null;

                return Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
			}
		}

        public VPThemeMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext, IVPCommandExecuter childExecuter) : base(ownerManager)
		{
			InitializeCommands(businessContext, childExecuter);
		}

        private void InitializeCommands(VPItem item, IVPCommandExecuter childExecuter)
		{
			this.CommandContext = item;
			if (CommandContext == null)
				throw new NullReferenceException("The creation of command context instance is failed!");

			this.CommandGroup.Title.CaptionId = VPLanguageID.ThemeMenuTitle;
            this.CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.THEME;
            this.CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.THEME.ToString();

			// The theme list is read only once, here, so the commands reflect the themes that
			// exist when the executer is constructed.
			foreach (var themeInfo in VPBindingManager.Instance.ThemeManager.Themes)
			{
				// Every theme shares the ThemeItem id, so only Name, which holds the theme's XAML
				// URI, tells the entries apart. The entry matching CurrentTheme under == starts
				// checked.
				this.Commands.Add(new VPCheckableCommand(childExecuter, CommandGroup)
				{
					Identifier =
							{
                                Name = themeInfo.XamlUri,
								Id = (int)EVPSystemCommandIdentifier.ThemeItem
							},
					Title =
							{   CaptionId = themeInfo.DisplayValue,
								ImageId = VPImageID.ThemeCommand },
                    UiPlacement = { IsMainMenu = true },
					IsChecked = themeInfo == VPBindingManager.Instance.ThemeManager.CurrentTheme
				});
			}
		}

		/// <summary>
		/// Theme commands are routed to the child executer, so a call landing here means a command
		/// reached the wrong handler.
		/// </summary>
		public override void ExecuteCommand(IVPCommand command, object parameter)
		{
			VPDebugProvider.Fail("wrong command executed handler");
		}

		

		public void Dispose()
		{
		}
	}

    public class VPLanguageMenuCommandExecuter : VPSystemCommandExecuter
    {
        public new IEnumerable<IVPCommand> MainMenuCommands
        {
            get
            {
                if (Commands == null)
                    return null;

                return Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
            }
        }

        public VPLanguageMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext)
            : base(ownerManager)
        {
            InitializeCommands(businessContext);
        }

        private void InitializeCommands(VPItem item)
        {
            this.CommandContext = item;
            if (CommandContext == null)
                throw new NullReferenceException("The creation of command context instance is failed!");

            this.CommandGroup.Title.CaptionId = VPLanguageID.LanguageMenuTitle;
            this.CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.LANGUAGE;
            this.CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.LANGUAGE.ToString();

            // One command per language. Id is the language key itself and Name is that key
            // formatted with the invariant culture, so a key of 2 gives the name "2" regardless of
            // the current culture.
            foreach (var langInfo in VPLanguageManager.Instance.Languages)
            {
                this.Commands.Add(new VPCheckableCommand(VPLanguageManager.Instance, CommandGroup)
                {
                    Identifier =
                            {   Name = langInfo.Key.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                Id = langInfo.Key },
                    Title =
                            {   CaptionId = langInfo.CaptionId },
                    UiPlacement = { IsMainMenu = true, IsMainQuickCommand = false },
                    IsChecked = langInfo == VPLanguageManager.Instance.ActiveLanguageKey
                });
            }
        }

        /// <summary>
        /// Language commands carry the language manager as their handler, so arriving here is
        /// reported as a misrouted call.
        /// </summary>
        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            VPDebugProvider.Fail("wrong command executed handler");
        }



        public void Dispose()
        {
        }
    }
}
