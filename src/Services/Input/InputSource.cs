/*
 * Base of the input devices polled by the input service: each Update reads its device and passes
 * touches, cancels, pans and zooms to the service, returning true when it passed anything.
 */
namespace Game.Services.Input
{
	public abstract class InputSource
	{
		protected InputService _service;

		public virtual void Initialize(InputService service)
		{
			_service = service;
		}

		public virtual void Release()
		{
			_service = null;
		}

		public abstract bool Update();
	}
}
