using System;
using System.Runtime.InteropServices;

namespace Pelnolia.VPSystem.VPManagement.UnitOfWork
{
    /// <summary>
    /// Das VPUnitOfWorkBase ist ein abstraktes generic Unit of Work.
    /// Implementiert das Interface IVPUnitOfWork.
    /// Zusätzlich kann hier die Thread-Behandlung erfolgen.
    /// </summary>
    public abstract class VPUnitOfWorkBase : IVPUnitOfWork, IDisposable{

        #region Members
        /// <summary>
        /// Interner Verweis auf einen Object instance Wert der dem Aufrufer dieser Funktion entspricht.
        /// Durch die schnittstellen bedingte explizite Implementierung können Methoden durch "c.Start(),c.Finish()"
        /// aufgerufen werden.
        /// </summary>
        private readonly IVPUnitOfWork _that;
        #endregion

        #region Public Properties

        /// <summary>
        /// Prüft ob der Kontext gestartet ist.
        /// </summary>
        protected abstract bool IsStarted { get; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Starten des Unit of Work Kontext.
        /// </summary>
        protected abstract void Start();

        /// <summary>
        /// Beenden des Unit of Work Kontext.
        /// </summary>
        protected abstract void Finish();

        /// <summary>
        /// Zurücksetzen der Daten im Unit of Work Kontext.
        /// </summary>
        protected abstract void Rollback();
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// The explicit interface implementations below call the guards through this reference so
        /// that IsStarted resolves via the interface, which forwards to the abstract member.
        /// </summary>
        protected VPUnitOfWorkBase(){
            _that = this;
        }
        #endregion

        #region IVPUnitOfWork Members

        /// <summary>
        /// Prüft ob der Kontext gestartet ist.
        /// </summary>
        bool IVPUnitOfWork.IsStarted{
            get{
                return IsStarted;
            }
        }

        /// <summary>
        /// Starten des Unit of Work Kontext.
        /// </summary>
        void IVPUnitOfWork.Start(){
            if (Disposed){
                throw new ObjectDisposedException("Object already disposed");
            }
            // Starting an already started context is a no-op, so repeated Start calls never
            // re-enter the derived Start.
            if (!_that.IsStarted) Start();
        }

        /// <summary>
        /// Beenden des Unit of Work Kontext.
        /// </summary>
        void IVPUnitOfWork.Finish(){
            if (Disposed){
                throw new ObjectDisposedException("Object already disposed");
            }
            // Finish only runs on a started context; calling it before Start does nothing.
            if (_that.IsStarted) Finish();
        }

        /// <summary>
        /// Zurücksetzen der Daten im Unit of Work Kontext.
        /// </summary>
        void IVPUnitOfWork.Rollback(){
            if (Disposed){
                throw new ObjectDisposedException("Object already disposed");
            }
            // Rollback is skipped when nothing was started, so derived code never rolls back an
            // unopened context.
            if (_that.IsStarted) Rollback();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Freigabe der Resourcen.
        /// </summary>
        void IDisposable.Dispose(){
            Dispose(true);
        }

        /// <summary>
        /// Gibt an, ob das Unit of Work bereits freigegeben wurde.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <summary>
        /// Freigabe der Resourcen
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing){
            // Disposal runs once; a second Dispose returns here without finishing or rolling back
            // again.
            if (Disposed) return;
            if (disposing){
                // A context that was never started is simply marked disposed, with neither Finish
                // nor Rollback.
                if (!_that.IsStarted)
                {
                    Disposed = true;
                    return;
                }
                // A non-zero exception code means Dispose runs while an exception is unwinding,
                // for example out of a using block, so the work is rolled back instead of
                // finished.
                if (Marshal.GetExceptionCode() == 0){
                    Finish();
                }else{
                    // Error occurred. Rollback transaction
                    Rollback();
                }
            }
            // Set after Finish or Rollback so those calls still see the object as not yet
            // disposed.
            Disposed = true;
        }

        #endregion

    }

}
