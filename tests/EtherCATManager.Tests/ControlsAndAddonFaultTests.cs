/*
 * Tests VPCommandReference, the command wrapper XAML binds, and the add and copy flags of
 * CfgXmlFilterViewModel when it has no filters.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using EcViewModel.ItemVM;

    using Pelnolia.Controls.Implementations;

    using Xunit;

    /// <summary>
    /// The controls' command wrapper that XAML binds.
    /// </summary>
    public class ControlsAndAddonFaultTests
    {
        /// <summary>
        /// Always executable. Raise fires CanExecuteChanged whenever the test calls it.
        /// </summary>
        private sealed class InnerCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
            }

            public void Raise() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        [Fact]
        public void CommandReference_AControlSubscribingAfterTheCommandIsBound_HearsItsCanExecuteChanged()
        {
            var inner = new InnerCommand();
            var reference = new VPCommandReference();
            // Mono's property system runs no change callback, so the one WPF runs on binding is called.
            typeof(VPCommandReference).GetMethod("OnCommandChanged", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { reference, new DependencyPropertyChangedEventArgs(VPCommandReference.CommandProperty, null, inner) });
            // The handler is added only after the inner command is set. This checks that a later
            // subscriber still hears the inner command's event: one Raise must give exactly one
            // call.
            var heard = 0;
            reference.CanExecuteChanged += (sender, e) => heard++;

            inner.Raise();

            Assert.Equal(1, heard);
        }

        [Fact]
        public void CfgXmlFilter_WithoutFilters_CannotAddOrCopy()
        {
            var vm = new CfgXmlFilterViewModel(null, null);
            Assert.False(vm.CanAddFilter1);
            Assert.False(vm.CanCopy);
            // Setting the collection to null must leave both flags false, the same as the empty
            // start state.
            vm.FilterCollection = null;
            Assert.False(vm.CanAddFilter1);
            Assert.False(vm.CanCopy);
        }
    }
}
