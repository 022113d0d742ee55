/*
 * Declares a subclass with no members of its own, so all behaviour comes from DataFileEuEHLv14x
 * through its parameterless constructor.
 */
using System.Windows.Forms;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileEu201v14x : DataFileEuEHLv14x
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileEu201v14x() : base() { }
    }
}
