/*
 * Holds version rows, each a version string and float size, plus two store links and a
 * system_guard flag.
 */
using static ElneRo.ApiGenerator;
namespace APIClass
{
    public class Master_Version
    {
        public Dict<Version> data_version;
        public string apple_store_url;
        public string google_store_url;
        public bool   system_guard;
    }

    public class Version : ApiTemplate
    {
        public string version;
        public float size;
    }
}
