/*
 * Controller source contract: pause, resume, and fill a caller-supplied state object.
 */
namespace Gvr.Internal
{
    interface IControllerProvider
    {
        void OnPause();

        void OnResume();

        void ReadState(ControllerState outState);
    }
}
