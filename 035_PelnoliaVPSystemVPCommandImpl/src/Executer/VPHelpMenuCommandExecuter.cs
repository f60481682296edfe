/*
 * Builds the HELP command group for the main menu: a Help entry with an F1 key gesture, a
 * separator and an About entry, all placed in the main menu. Both real commands are constructed
 * with childExecuter, so running them is expected to go through that executer rather than this
 * one. The constructor takes the business item as CommandContext and fills CommandGroup and
 * Commands in one pass. MainMenuCommands then hands the main-menu entries to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPDocument;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPCommandImpl.Executer
{
    public class VPHelpMenuCommandExecuter : VPSystemCommandExecuter
    {
        #region Properties

        /// <summary>
        /// Filters lazily, so commands added after the first read still appear. It yields null when
        /// Commands is null. All three entries built here have IsMainMenu set, so it yields every
        /// one of them.
        /// </summary>
        public IEnumerable<IVPCommand> MainMenuCommands
        {
            get { return Commands?.Where(cmd => cmd.UiPlacement.IsMainMenu); }
        }

        #endregion Properties

        #region Constructor

        public VPHelpMenuCommandExecuter(IVPCommandManager ownerManager, VPItem businessContext, IVPCommandExecuter childExecuter) : base(ownerManager)
        {
            InitializeCommands(businessContext, childExecuter);
        }

        #endregion Constructor

        #region Methodes

        #region Methodes (initializing)

        private void InitializeCommands(VPItem item, IVPCommandExecuter childExecuter)
        {
            CommandContext = item;
            // A null item makes this throw before the group or any command is set up.
            if (CommandContext == null) throw new NullReferenceException("The creation of command context instance is failed!");
            CommandGroup.Title.CaptionId = 100000019;
            CommandGroup.Identifier.Id = (int)EVPCommandGroupIdentifier.HELP;
            CommandGroup.Identifier.Name = EVPCommandGroupIdentifier.HELP.ToString();
            // Kept in a variable because the key binding needs a reference to this command, which
            // an inline initializer cannot give.
            VPCommand c1;
            // main commands
            c1 = new VPCommand(childExecuter)
                    {
                        Identifier = {Id = (int)EVPSystemCommandIdentifier.Help},
                        Title = {CaptionId = (int)EVPSystemCommandIdentifier.CaptionHelpMenu, ImageId = 3115},
                        UiPlacement = { IsMainMenu = true }
                    };
            c1.InputBinding = new VPCommandKeyBinding(c1) {InputGestureTextId = (int)EVPSystemCommandIdentifier.KeyGestureF1};
            Commands.Add(c1);
            // The separator is a command entry with IsMainMenu set, so MainMenuCommands returns it
            // between Help and About.
            Commands.Add(new VPCommandSeparator { UiPlacement = { IsMainMenu = true } });
            Commands.Add(new VPCommand(childExecuter)
                             {
                                 Identifier = {Id = (int)EVPSystemCommandIdentifier.About},
                                 Title = {CaptionId = 100000023, ImageId = 3121},
                                 UiPlacement = { IsMainMenu = true }
                             });
        }

        #endregion Methodes (initializing)

        #region Methodes (executing)

        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            // The commands are built with childExecuter, so reaching this method is reported
            // through VPDebugProvider.Fail instead of running anything.
            VPDebugProvider.Fail("wrong command executed handler");
        }

        #endregion Methodes (executing)

        #region Methodes (clean)

        public void Dispose()
        {
        }

        #endregion Methodes (clean)

        #endregion Methodes
    }
}
