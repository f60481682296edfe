/*
 * A disposable accessor that adds a data source, base context, trace level and exception property
 * to the read, write and delete operations. Strings are encrypted and decrypted with a public key.
 * MakeAttributContext combines a base context and an attribute context into one uint.
 */
using System;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPDataAccessor : IVPAccessorDataFactory, IDisposable
    {
        #region Properties

        IVPException AccessorException { get; set; }
        VPAccessorDataContext.EVPDataSourceBaseContext Context { get; set; }
        IVPDataProvider DataSource { get; set; }
        VPLogCategory TraceLevel  { get; set; }
        #endregion Properties

        #region Public Methods

        string Decrypt(string publicKey, string value);
        string Encrypt(string publicKey, string value);
        uint MakeAttributContext(VPAccessorDataContext.EVPDataSourceBaseContext baseContext, VPItemDataAttribut.EVPAttributContext attribContext);
        #endregion Public Methods
    }
}
