// Stand-in for the car controller's RCC_MobileButtons, which can't be had here: it keeps and prints the chosen
// control mode (0 arrows, 1 tilt, 2 steering wheel).
public class RCC_MobileButtons : UnityEngine.MonoBehaviour
{
	public int controller;

	public void ChangeController(int index)
	{
		controller = index;
		System.Console.WriteLine("[controls] mode " + index);
	}
}
