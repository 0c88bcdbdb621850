/*
 * Checks that a DelegateCommand built with false as its second argument reports, through ICommand,
 * that it cannot execute.
 */
using System.Windows.Input;
using FalconDemo.ViewModel;
using Xunit;

namespace FalconDemo.Tests
{
    public class DelegateCommandTests
    {
        [Fact]
        public void CommandCreatedUnavailableTellsItsBindingSo()
        {
            ICommand command = new DelegateCommand(() => { }, false);

            Assert.False(command.CanExecute(null));
        }
    }
}
