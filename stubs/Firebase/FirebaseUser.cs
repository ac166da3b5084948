// Stand-in for Firebase Authentication's user type (Firebase.Auth.FirebaseUser): only named by a using alias.
namespace Firebase.Auth
{
	/// <summary>
	/// Empty here; Firebase's FirebaseUser carries the signed-in user's id.
	/// </summary>
	public class FirebaseUser
	{
	}
}
