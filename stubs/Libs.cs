// Stand-in for the SmartView viewer's function library: its output (the console) and its user
// store, read from a users file with one line per profile, "PROFILE: USER USER ...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PHIFunctionLibrary.Libs
{
    public static class SVApplications
    {
        public static void Output(string text)
        {
            Console.WriteLine(text);
        }
    }

    public static class SVSecurity
    {
        private static readonly List<string> m_Profiles = new List<string>();
        private static readonly List<string[]> m_Users = new List<string[]>();

        public static void Load(string path)
        {
            m_Profiles.Clear();
            m_Users.Clear();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Contains(':')))
            {
                string profile = line.Split(':')[0].Trim();
                m_Profiles.Add(profile);
                foreach (string user in line.Split(':')[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    m_Users.Add(new[] { user, profile });
                }
            }
        }

        public static string[] AllUsers()
        {
            return m_Users.Select(u => u[0]).ToArray();
        }

        public static string[] AllProfiles()
        {
            return m_Profiles.ToArray();
        }

        public static string GetUserProfile(string user)
        {
            return m_Users.Where(u => u[0] == user).Select(u => u[1]).FirstOrDefault();
        }

        public static bool ChangeUserProfile(string user, string profile)
        {
            string[] entry = m_Users.FirstOrDefault(u => u[0] == user);
            if (entry == null || !m_Profiles.Contains(profile))
            {
                return false;
            }
            entry[1] = profile;
            return true;
        }

        public static void AuditLog(string text, string action)
        {
            SVApplications.Output("Audit: " + action + ": " + text);
        }
    }
}
