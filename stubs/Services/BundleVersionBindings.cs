// Stand-in for the build-generated BundleVersionBindings class (the app's version string).
public static class BundleVersionBindings {
    public const string BundleVersion = "1.0";
}
