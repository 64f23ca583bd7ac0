// Stand-in for the Firebase app object (Firebase.FirebaseApp) and the Unity-editor settings
// (Firebase.Unity.Editor): the settings are only stored, for the host to read.
namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        // host side: the values stored through Firebase.Unity.Editor.FirebaseEditorExtensions.
        public string EditorDatabaseUrl { get; internal set; }
        public string EditorP12FileName { get; internal set; }
        public string EditorServiceAccountEmail { get; internal set; }
        public string EditorP12Password { get; internal set; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl) => app.EditorDatabaseUrl = databaseUrl;

        public static void SetEditorP12FileName(this FirebaseApp app, string p12FileName) => app.EditorP12FileName = p12FileName;

        public static void SetEditorServiceAccountEmail(this FirebaseApp app, string email) => app.EditorServiceAccountEmail = email;

        public static void SetEditorP12Password(this FirebaseApp app, string password) => app.EditorP12Password = password;
    }
}
