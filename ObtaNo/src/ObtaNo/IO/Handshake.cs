/*
 * Exchanges and checks protocol versions with a remote peer. WriteHandshake sends a HANDSHAKE
 * message id, then the local version, then the minimum version required of the peer, with each
 * version packed into one int. ParseHandshake reads the peer's two packed ints back, and isValid
 * must be called after it to compare them. A mismatch in either direction shows an error
 * notification, logs an error and returns false.
 */
using System;

using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
    public class Handshake
    {
        public static ILogger log = LoggerFactory.GetLogger("HandShake");
        protected Version remoteVersion;
        protected Version remoteRequired;
        protected Version requiredVersion;

        public Handshake(Version reqVersion)
        {
            requiredVersion = reqVersion;
        }

        internal Version ParseVersion(int i)
        {
            // Major is in bits 24–31, minor in bits 16–23 and build in bits 0–15; for example,
            // 0x01020003 unpacks to 1.2.3.
            return new Version((i >> 24) & 0xff, (i >> 16) & 0xff, i & 0xffff);
        }

        internal void ParseHandshake(BMStream input)
        {
            remoteVersion = ParseVersion(input.ReadInt());
            remoteRequired = ParseVersion(input.ReadInt());

            log.Debug("got the versions: {0}, {1}", remoteVersion, remoteRequired);
        }

        internal BMStream WriteHandshake()
        {
            BMStream output = new BMStream(10);
            output.WriteInt((int)BMSocketMessage.HANDSHAKE);
            output.WriteInt((SettingsManager.VERSION.Major << 24) | (SettingsManager.VERSION.Minor << 16) | (SettingsManager.VERSION.Build));
            // The required version is sent without a build part, so the peer can only check major
            // and minor.
            output.WriteInt(((requiredVersion.Major << 24) | (requiredVersion.Minor << 16)));

            return output;
        }

        internal static string GetStringVersion(int version)
        {
            int major = (version >> 24) & 0xff;
            int minor = (version >> 16) & 0xff;
            int build = version & 0xffff;

            return major + "." + minor + "." + build;
        }

        internal bool isValid()
        {
            int requiredCompare = SettingsManager.VERSION.CompareTo(remoteRequired);
            int remoteCompare = requiredVersion.CompareTo(remoteVersion);

            // Fails when the local version is older than the version the peer requires.
            if (requiredCompare == -1)
            {
                BMNotification.Show("Old Game Version Detected. Contact Game Developer.", BMNotificationType.ERROR);
                log.Error("Host is not new enough for client version: {0}, {1}",
                    SettingsManager.VERSION,
                    remoteRequired);

                return false;
            }
            else if (remoteCompare == 1)
            {
                // Reached when the version this side requires is newer than the peer's own
                // version.
                BMNotification.Show("You must update your iPhone App to play this game.", BMNotificationType.ERROR);
                log.Error("Device not updated: {0}, {1}",
                    requiredVersion,
                    remoteVersion);

                return false;
            }

            return true;
        }
    }
}
