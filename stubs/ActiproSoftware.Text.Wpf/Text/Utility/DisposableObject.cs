// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System;

namespace ActiproSoftware.Text.Utility {
	public abstract class DisposableObject : IDisposable {
		public bool IsDisposed { get; private set; }

		public void Dispose() {
			if (IsDisposed) return;
			Dispose(true);
			IsDisposed = true;
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
	}
}
