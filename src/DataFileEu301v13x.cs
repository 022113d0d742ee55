/*
 * Declares a subclass with no members of its own, so all behaviour comes from DataFileEuEHLv13x
 * through its parameterless constructor.
 */
using System.Windows.Forms;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileEu301v13x : DataFileEuEHLv13x
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileEu301v13x() : base() { }
    }
}
