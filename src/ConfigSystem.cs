/*
 * Carries system-level settings as plain strings: version, debug and logging values, three paths,
 * the current user and free information text.
 */
using System;

namespace MicroViewer
{
    class ConfigSystem
    {
        public string Version { get; set; }
        public string Debug { get; set; }
        public string Logging { get; set; }
        public string ProjectPath { get; set; }
        public string UserinfoPath { get; set; }
        public string CalibrationPath { get; set; }
        public string CurrentUser { get; set; }
        public string Information { get; set; }
    }
}
