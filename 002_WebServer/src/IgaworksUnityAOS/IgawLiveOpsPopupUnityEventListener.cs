/*
 * Callback contract with two no-argument handlers, one for a popup click and one for its
 * cancel-button click.
 */
namespace IgaworksUnityAOS
{
	internal interface IgawLiveOpsPopupUnityEventListener
	{
		void onPopupClick();

		void onCancelPopupBtnClick();
	}
}
