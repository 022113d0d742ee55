/*
 * Declares a subclass with no members of its own, so all behaviour comes from DataFileEuEHLv15x
 * through its parameterless constructor.
 */
using System.Windows.Forms;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileEu201v15x : DataFileEuEHLv15x
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileEu201v15x() : base() { }
    }
}
