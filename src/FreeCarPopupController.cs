/*
 * Tells the player that a car is theirs to drive for free for some hours (a push gift), in the shared popup.
 */
using I2.Loc;

public static class FreeCarPopupController
{
	public static void display(string carId, int hours)
	{
		PopupController.display(LocalizationManager.GetTranslation("congratulations"),
			LocalizationManager.GetTranslation("freecar").Replace("{0}", AllCarsController.GetCarWithModel(carId).name).Replace("{1}", hours.ToString()));
		PopupController.addButton(LocalizationManager.GetTranslation("ok"));
	}
}
