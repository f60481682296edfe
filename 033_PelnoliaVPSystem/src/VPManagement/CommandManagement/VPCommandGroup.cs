/*
 * Groups commands into a tree: a group is itself a command whose Commands collection may hold
 * plain commands, separators and further groups. Placement queries walk that tree, yielding a
 * group's own flagged children and then descending into any nested group whose direct children
 * include a flagged one. DisableComplete likewise recurses, so a whole subtree is hidden at once.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections.Generic;
    using System.Linq;

    public class VPCommandGroup : VPCommand, IVPCommandGroup
    {
        public object Tag { get; set; }

        public bool IsSingleCheckGroup { get; set; }

        /// <summary>
        /// A group whose identifier Id and title CaptionId are both -1 counts as the initial group;
        /// the main-quick, project-toolbar and catalog-toolbar checks report false for it.
        /// </summary>
        public bool IsInitialGroup => this.Identifier.Id == -1 && this.Title.CaptionId == -1;

        /// <summary>
        /// False for an empty group, one holding only separators, or one where no entry is enabled.
        /// Separators count in the last test, so one separator plus one disabled command gives true
        /// because the separator's Enable stays true.
        /// </summary>
        public bool HasCommands
        {
            get
            {
                if (!this.Commands.Any())
                {
                    return false;
                }

                if (this.Commands.Count() == this.Commands.OfType<VPCommandSeparator>().Count())
                {
                    return false;
                }

                if (!this.Commands.Any(c => c.Enable))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Looks only at direct children, so a flag two levels down is not seen.
        /// </summary>
        public bool HasMainQuickCommands
        {
            get
            {
                if (this.IsInitialGroup)
                {
                    return false;
                }

                foreach (var command in this.Commands)
                {
                    if (command.UiPlacement.IsMainQuickCommand)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public IEnumerable<IVPCommand> MainMenuCommands
        {
            get
            {
                return this.Commands.Where(cmd => cmd.UiPlacement.IsMainMenu);
            }
        }

        /// <summary>
        /// Yields flagged children and every separator, then recurses into nested groups, keeping
        /// only flagged results so nested separators drop out. A flagged nested group is yielded
        /// itself, followed by its flagged children. Descent needs HasMainQuickCommands on the
        /// nested group: with groups A, B and C nested in turn and only C's child X flagged, A
        /// never reaches X because B's direct child C is unflagged.
        /// </summary>
        public IEnumerable<IVPCommand> MainQuickCommands
        {
            get
            {
                foreach (var cmd in this.Commands)
                {
                    if (cmd.UiPlacement.IsMainQuickCommand)
                    {
                        yield return cmd;
                    }
                    if (cmd is VPCommandSeparator)
                    {
                        yield return cmd;
                    }

                    if (cmd is VPCommandGroup && (cmd as VPCommandGroup).HasMainQuickCommands)
                    {
                        foreach (var c in (cmd as VPCommandGroup).MainQuickCommands)
                        {
                            if (c.UiPlacement.IsMainQuickCommand)
                            {
                                yield return c;
                            }
                        }
                    }
                }
            }
        }

        public bool HasProjectToolbarCommands
        {
            get
            {
                if (this.IsInitialGroup)
                {
                    return false;
                }

                foreach (var command in this.Commands)
                {
                    if (command.UiPlacement.IsProjectToolbarCommand)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same walk as MainQuickCommands but without separators, for the project-toolbar flag.
        /// </summary>
        public IEnumerable<IVPCommand> ProjectToolbarCommands
        {
            get
            {
                foreach (var cmd in this.Commands)
                {
                    if (cmd.UiPlacement.IsProjectToolbarCommand)
                    {
                        yield return cmd;
                    }

                    if (cmd is VPCommandGroup && (cmd as VPCommandGroup).HasProjectToolbarCommands)
                    {
                        foreach (var c in (cmd as VPCommandGroup).ProjectToolbarCommands)
                        {
                            if (c.UiPlacement.IsProjectToolbarCommand)
                            {
                                yield return c;
                            }
                        }
                    }
                }
            }
        }

        public bool HasCatalogToolbarCommands
        {
            get
            {
                if (this.IsInitialGroup)
                {
                    return false;
                }

                foreach (var command in this.Commands)
                {
                    if (command.UiPlacement.IsCatalogToolbarCommand)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same walk for the catalog-toolbar flag; nested groups are entered only when their own
        /// direct children carry it.
        /// </summary>
        public IEnumerable<IVPCommand> CatalogToolbarCommands
        {
            get
            {
                foreach (var cmd in this.Commands)
                {
                    if (cmd.UiPlacement.IsCatalogToolbarCommand)
                    {
                        yield return cmd;
                    }
                    if (cmd is VPCommandGroup && (cmd as VPCommandGroup).HasCatalogToolbarCommands)
                    {
                        foreach (var c in (cmd as VPCommandGroup).CatalogToolbarCommands)
                        {
                            if (c.UiPlacement.IsCatalogToolbarCommand)
                            {
                                yield return c;
                            }
                        }
                    }
                }
            }
        }

        public IVPCommands Commands { get; set; }

        /// <summary>
        /// Unlike the other placement checks, this does not exclude the initial group.
        /// </summary>
        public bool HasQuickCommands
        {
            get
            {
                foreach (var command in this.Commands)
                {
                    if (command.UiPlacement.IsQuickCommand)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Searches direct children only and returns null when no Id matches; the enum value is
        /// compared as its integer.
        /// </summary>
        public IVPCommand this[EVPSystemCommandIdentifier identifier] => this.Commands.FirstOrDefault(cmd => cmd.Identifier.Id == (int)identifier);

        public IVPCommand this[int identifier] => this.Commands.FirstOrDefault(cmd => cmd.Identifier.Id == identifier);

        public IEnumerable<IVPCommand> QuickCommands
        {
            get
            {
                foreach (var cmd in this.Commands)
                {
                    if (cmd.UiPlacement.IsQuickCommand)
                    {
                        yield return cmd;
                    }

                    if (cmd is VPCommandGroup && (cmd as VPCommandGroup).HasQuickCommands)
                    {
                        foreach (var c in (cmd as VPCommandGroup).QuickCommands)
                        {
                            if (c.UiPlacement.IsQuickCommand)
                            {
                                yield return c;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lazily yields direct children unfiltered, including separators and nested groups.
        /// </summary>
        public IEnumerable<IVPCommand> RoutedCommands
        {
            get
            {
                foreach (var c in this.Commands)
                {
                    yield return c;
                }
            }
        }
        /// <summary>
        /// Passes no delegates, so the group itself does nothing when executed and CanExecute is
        /// true; IsSingleCheckGroup starts true.
        /// </summary>
        public VPCommandGroup() : base(null, null)
        {
            this.Commands = new VPCommands();
            this.IsSingleCheckGroup = true;
        }

        /// <summary>
        /// Disables the group first, then each child, recursing through nested groups.
        /// </summary>
        public override void DisableComplete()
        {
            base.DisableComplete();
            foreach (var command in this.Commands)
            {
                command.DisableComplete();
            }
        }
    }
}
