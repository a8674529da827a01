using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorreRio.Core.Services.Logging
{
    /// <summary>
    /// Writes entries for a SIM slot (0: no slot) to the local log and to the slot's upload buffer.
    /// </summary>
    public interface ILogger
    {
        void Write(int slot, LogItem item);

        /// <summary>
        /// The local log, newest first.
        /// </summary>
        List<string> ReadAll();

        void ClearAll();

        Task ProcessBuffer(int slot, bool force = false);

        /// <summary>
        /// The local log's size in KB.
        /// </summary>
        decimal GetLocalFileSize();
    }
}
