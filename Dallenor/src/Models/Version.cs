/*
 * Holds the latest API and app versions and tells whether they are newer than a given version or
 * the running one.
 */
using System;
using Dallenor.Config;
using Xamarin.Forms;

namespace Dallenor.Models
{
    public class Version
    {
        public int apiVersion { get; set; }

        public String appVersion { get; set; }

        public Boolean IsApiVersionNewer()
        {
            // Uses 1 as the current API version.
            return IsApiVersionNewer(1);
        }

        public Boolean IsApiVersionNewer(int currentVersion)
        {
            return apiVersion > currentVersion;
        }

        public Boolean IsApplicationVersionNewer()
        {
            return IsApplicationVersionNewer(DependencyService.Get<IConfig>().Version);
        }

        /// <summary>
        /// Compares dot-separated parts as integers from left to right, treating missing parts as
        /// 0: current "1.2.9" against "1.2.10" gives 9 &lt; 10, so true; "1.2" against "1.2.0" is
        /// equal, so false. Returns false when either value is null or a part is not numeric.
        /// </summary>
        public Boolean IsApplicationVersionNewer(string currentVersion)
        {
            if (this.appVersion == null || currentVersion == null)
                return false;
            var currentVersions = currentVersion.Split('.');
            var versions = this.appVersion.Split('.');
            int maxIter = Math.Max(currentVersions.Length, versions.Length);
            for (int i = 0; i < maxIter; ++i)
            {
                try
                {
                    int ver = i < currentVersions.Length ? Int32.Parse(currentVersions[i]) : 0;
                    int thisver = i < versions.Length ? Int32.Parse(versions[i]) : 0;
                    if (ver < thisver)
                        return true;
                    if (ver > thisver)
                        return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
