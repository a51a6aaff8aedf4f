/*
 * The same two popup callbacks as the shorter namespace's interface, declared as a distinct type
 * in a nested namespace.
 */
namespace IgaworksUnityAOS.IgaworksUnityAOS.IgawLiveOpsPopupEventManager
{
	internal interface IgawLiveOpsPopupUnityEventListener
	{
		void onPopupClick();

		void onCancelPopupBtnClick();
	}
}
