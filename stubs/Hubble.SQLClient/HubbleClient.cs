// Stand-in for the Hubble.Net full-text database client (Hubble.SQLClient.dll), not the vendor's
// code: no registry serves that package. It carries only what SelveZa.db.FallDao uses (FallDao uses
// these classes directly, never through the ADO.NET interfaces), so FallDao's own code (SQL and
// parameter rewriting) runs; there is no Hubble server here, so running a command fails with a
// clear message, which FallDao reports through its ErrMsg.
using System;
using System.Collections.Generic;
using System.Data;

namespace Hubble.SQLClient
{
    /// <summary>
    /// A connection to a Hubble server; it can never be opened here.
    /// </summary>
    public sealed class HubbleAsyncConnection : IDisposable
    {
        private readonly string connectionString;

        /// <summary>The connection string is kept only to name it when the connection fails.</summary>
        public HubbleAsyncConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal Exception CannotOpen()
        {
            return new InvalidOperationException("Hubble.SQLClient stand-in: no Hubble server is available on this machine (" + connectionString + ")");
        }

        /// <summary>Never opened, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A SQL command on a connection; running it needs a Hubble server (and so fails here).
    /// </summary>
    public sealed class HubbleCommand
    {
        private readonly HubbleAsyncConnection connection;

        /// <summary>The SQL text is not kept: it can never be sent to a server.</summary>
        public HubbleCommand(string sql, HubbleAsyncConnection connection)
        {
            this.connection = connection;
        }

        public HubbleParameterCollection Parameters { get; } = new HubbleParameterCollection();

        public DataSet Query()
        {
            throw connection.CannotOpen();
        }

        public int ExecuteNonQuery()
        {
            throw connection.CannotOpen();
        }
    }

    /// <summary>
    /// Named parameter values of a HubbleCommand.
    /// </summary>
    public sealed class HubbleParameterCollection
    {
        private readonly List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();

        public void Add(string name, object value)
        {
            list.Add(new KeyValuePair<string, object>(name, value));
        }
    }

    /// <summary>
    /// Holds the select command FallDao runs.
    /// </summary>
    public sealed class HubbleDataAdapter
    {
        public HubbleCommand SelectCommand { get; set; }
    }
}
