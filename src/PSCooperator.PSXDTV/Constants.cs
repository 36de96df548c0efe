/*
 * Holds the names, limits and sizes that PSXDTV code shares: synchronization object names,
 * recording and disc capacity values, and fixed 16-byte key buffers.
 */
using System;

namespace daldenia.PSXDTV
{
    internal static class Constants
    {
        #region Startup & Synchronization

        // 多重起動防止用MutexとAppCooperator間の終了(初期化)リクエスト通知用のSynchronized Eventの名称
        internal const string StartupMutexName = @"Global\velromex.PureSpaceX.PSXDTV.started";
        /// <summary>
        /// The Global\ prefix places the object in the machine-wide namespace, so it is seen from
        /// any user session; this is why Startup checks process sessions.
        /// </summary>
        internal const string InitializedEventName = @"Global\velromex.PureSpaceX.PSXDTV.initialized";

        #endregion

        #region MisRecTrapRecorder

        internal const int OverscanPercentage = 100;   // overscan

        internal const string TaskbarAppId = @"Velromex.PureSpace.PSXDTV"; // AppUserModelId for taskbar

        #endregion

        #region DigitelSchedule

        // 直近の録画とのオーバーラップ予約警告を通知するマージン(secs)
        internal const int ReservationAnnouncementTime = 300;

        // 録画継続モードは常にtrue
        internal const bool RecordContinuanceMode = true;

        internal static readonly byte[] CaptuerAppListEncKey = new byte[16]; // enc captureapplist.xml key

        internal static readonly byte[] LogEncKey = new byte[16]; // enc log.log key

        #endregion

        #region RecordedTabController

        internal const string ThumbnailExt = ".pst"; // psxdtv thumbnail file extention

        #endregion

        #region RecTracks

        // ファイルシステム処理はクラスタサイズ単位で行われるため、NTFSパーティションを前提に必要空き容量の最大値1KBを代表値として使用
        internal const int HddFreeSpaceSafeMargin = 1;

        /// <summary>
        /// 1024³ = 1,073,741,824 bytes.
        /// </summary>
        internal const long _1GB = 1024L * 1024L * 1024L;

        /// <summary>
        /// Six hours.
        /// </summary>
        internal static readonly TimeSpan MaxRecHour = new TimeSpan(6, 0, 0); // 6 hour

        /// <summary>
        /// Sentinel reservation ID, chosen as long.MaxValue so it cannot collide with a real ID.
        /// </summary>
        internal const long InvalidReserveId = long.MaxValue;

        #endregion

        #region TsDiscInfo

        /// <summary>
        /// Binary units: 50 × 1024³ = 53,687,091,200 bytes.
        /// </summary>
        internal const long BdDualLayerDiscSize = 50L * 1024L * 1024L * 1024L; // 50GB
        internal const long DvdDualLayerDiscSize = 9169755176L;

        // NOTE: イメージ書き込み時にResuidualDiskSpaceMBytesで言うところのpaddingSize(100MB)を追加で加算
        internal const long DvdPaddingSize = 100L * 1024L * 1024L;
        /// <summary>
        /// 100 × 1024² = 104,857,600 bytes, the same value as the DVD padding.
        /// </summary>
        internal const long BdPaddingSize = 100L * 1024L * 1024L;

        #endregion

        #region padding

        /// <summary>
        /// A 16-byte key buffer, the same length as the other keys here.
        /// </summary>
        internal static readonly byte[] PSEncKey = new byte[16];

        #endregion
    }
}
