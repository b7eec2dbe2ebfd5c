/// <summary>
/// The online menus (Canvas/Web Service): login, registration, match lists, match creation and
/// the match or application shown, whose id the menu's buttons send.
/// </summary>
public class WebServiceView : AbstractView {
	public JSONMatch matchShown;
	public JSONApplication applicationShown;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// The first menu: log in or register.
	/// </summary>
	public void EnableWebServiceMenu() {
		throw new System.NotImplementedException();
	}

	public void EnableWebServiceRegisterMenu() {
		throw new System.NotImplementedException();
	}

	public void EnableWebServiceCreateMatchMenu() {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The menu of a logged-in user.
	/// </summary>
	public void UserAuthenticated() {
		throw new System.NotImplementedException();
	}
}
