/*
 * Holds a settable header text, a poster image path and two constant flags.
 */
namespace AASW17.DesignData;

public class BaseViewModelDD
{
	public string HeaderText { get; set; }

	public string BeGreenPoster => "../Assets/begreenej.jpg";

	public bool H20020 => false;

	public bool H20021 => true;

	public BaseViewModelDD()
	{
  }
}
