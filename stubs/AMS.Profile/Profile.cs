// Stand-in for the AMS.Profile library, which no package registry serves: only the members that
// the export/import library calls.
namespace AMS.Profile {
    /// <summary>
    /// Settings kept in sections that hold named entries.
    /// </summary>
    public abstract class Profile {

        /// <summary>
        /// The path of the settings file.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The stored text of the entry, or defaultValue when the file, section or entry is missing.
        /// </summary>
        public abstract string GetValue(string section, string entry, string defaultValue);

        /// <summary>
        /// Creates the file, section or entry when missing, stores the value's text and saves.
        /// </summary>
        public abstract void SetValue(string section, string entry, object value);

        public int GetValue(string section, string entry, int defaultValue) {
            return System.Convert.ToInt32(GetValue(section, entry, defaultValue.ToString()));
        }

    } //Profile

} //AMS.Profile
