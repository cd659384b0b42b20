namespace AccessControlWixCustomAction
{
    /// <summary>
    /// Values of the SCRIPTINSTALLER property (ini: [Application] ScriptInstaller), read into the
    /// int field _scriptInstaller: 0 runs no database scripts, 1 runs the scripts of a newer
    /// version, 2 also re-applies them when the version numbers match (as the mugshot setup reads
    /// "1" and "2").
    /// </summary>
    public static class eScriptInstaller
    {
        public const int None = 0;
        public const int Install = 1;
        public const int Always = 2;
    }
}
