using System;

namespace Spine {
	/// <summary>
	/// The interface for attachments, which have a RendererObject field for the purpose
	/// of holding a reference to data defined by the rendering engine. For example, a
	/// rendering engine may want to hold a reference to its texture class to avoid
	/// lookup at rendering time.
	/// </summary>
	public interface IHasRendererObject {
		/// <summary>
		/// Object is System.Object here, so any engine-specific type can be held.
		/// </summary>
		Object RendererObject { get; }
	}
}
