/*
 * Collects static debug helpers. The normal and warning log methods are empty and marked
 * Conditional on DISP_DEBUG_LOG, so their calls are dropped when that symbol is undefined.
 * LogError is always compiled and skips null or empty text, Assert reports the caller's file and
 * line, and getUsedMemoryMB reads the heap size. The nested LogDelay queues error messages with
 * their stack traces under a lock, and its update() reports and empties that queue on each call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// デバッグ用便利メソッドクラス
/// </summary>
public class DebugUtils
{
    /// <summary>
    /// ログ
    /// </summary>
    [Conditional("DISP_DEBUG_LOG")]
    public static void Log(string log, eDebugLogLevel level)
    {
    }

    /// <summary>
    /// Normalをデバッグログとして処理する
    /// </summary>
    /// <param name="log">表示ログ</param>
    [Conditional("DISP_DEBUG_LOG")]
    public static void LogNormal(string log)
    {
    }

    /// <summary>
    /// Warningをデバッグログとして処理する
    /// </summary>
    /// <param name="log">表示ログ</param>
    [Conditional("DISP_DEBUG_LOG")]
    public static void LogWarning(string log)
    {
    }

    /// <summary>
    /// Errorをデバッグログとして処理する
    /// </summary>
    /// <param name="log">表示ログ</param>
    public static void LogError(string log)
    {
        // Null or empty messages are dropped, so nothing reaches the Unity console for them.
        if ((log != null) && (0 < log.Length))
        {
            UnityEngine.Debug.LogError( log );
        }
    }

    /// <summary>
    /// 判定
    /// </summary>
    /// <param name="condition">条件</param>
    /// <param name="msg">失敗時のメッセージ</param>
    public static void Assert(bool condition, string msg)
    {
        // 判定
        if (!condition)
        {
            // スタックトレースの情報を取得
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1,true);            
            string fileName = sf.GetFileName();
            int lineNumber = sf.GetFileLineNumber();

            // エラー表示
            LogError("Assertion Failed!! " + msg + " - File: " + fileName + " Line: " + lineNumber);
        }
    }

    /// <summary>
    /// 使っているメモリ容量を返す
    /// </summary>
    /// <returns>メモリ容量</returns>
    public static float getUsedMemoryMB()
    {
        // usedHeapSize is in bytes, and dividing twice by 1024 gives mebibytes; for example,
        // 52428800 bytes becomes 50.0.
        uint mem = UnityEngine.Profiler.usedHeapSize;
        float memMB = (float)mem / 1024 / 1024;

        return( memMB );
    }

    /// <summary>
    /// Logを遅延処理するものです。
    /// ※別スレッドでのログ処理が結構重い場合があるようです。
    ///  タイミングが悪いとハングアップするクラッシュバッグがあります。
    /// </summary>
    public class LogDelay
    {
        /// <summary>
        /// Single shared instance, set by create() and cleared by dest(). update() returns at once
        /// while it is null.
        /// </summary>
        private static LogDelay m_inst = null;

        // 遅延表示用のリスト
        private List<LogString> m_listLog;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private LogDelay()
        {
            // The list is created once per instance and serves as the lock object for both
            // LogError and update().
            this.m_listLog = new List<LogString>();
        }

        /// <summary>
        /// ログストリング構造体
        /// </summary>
        private struct LogString
        {
            /// <summary>
            /// Holds an eDebugLogLevel value cast to int, so update() can switch on it.
            /// </summary>
            public int m_type;
            public string m_log;
        }

        /// <summary>
        /// 生成
        /// </summary>
        public static void create()
        {
            // 生成
            LogDelay.m_inst = new LogDelay();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public static void dest()
        {
            // 破棄
            LogDelay.m_inst = null;
        }


        /// <summary>
        /// Normalをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        public static void LogNormalFunc(string log)
        {
        }

        /// <summary>
        /// Warningをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        public static void LogWarningFunc(string log)
        {
        }

        /// <summary>
        /// Errorをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        public static void LogErrorFunc(string log)
        {
            // Error処理
            LogDelay.LogError( log );
        }

        /// <summary>
        /// Normalをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        [Conditional("DISP_DEBUG_LOG")]
        public static void LogNormal(string log)
        {
        }

        /// <summary>
        /// Warningをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        [Conditional("DISP_DEBUG_LOG")]
        public static void LogWarning(string log)
        {
        }

        /// <summary>
        /// Errorをデバッグログとして処理する
        /// </summary>
        /// <param name="log">表示ログ</param>
        public static void LogError(string log)
        {
            // Null or empty text is ignored before the lock is taken. Otherwise create() must
            // already have run, because the lock target is the instance's list.
            if ((log != null) && (0 < log.Length))
            {
                // ロック
                lock( LogDelay.m_inst.m_listLog )
                {
                    // スタックトレース取得
                    string stackPoint =  UnityEngine.StackTraceUtility.ExtractStackTrace();

                    // エラー追加
                    LogString st_log;
                    st_log.m_type = (int)eDebugLogLevel.ERROR;
                    // The stack trace is captured at queue time, so the report shows where the
                    // error arose rather than where update() ran.
                    st_log.m_log = log + "stack: " + stackPoint;
                    LogDelay.m_inst.m_listLog.Add( st_log );
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
	    public static void update()
        {
            // 非初期化時
            if( LogDelay.m_inst == null )
            {
                // スルー
                return;
            }

            // ロック
            lock( LogDelay.m_inst.m_listLog )
            {
                // 保留ログが存在する場合
                if( LogDelay.m_inst.m_listLog.Count > 0 )
                {
                    // 保留ログ表示
                    LogDelay.m_inst.m_listLog.ForEach
                    (
                        ( st_log ) =>
                        {
                            // Only ERROR entries are passed on to DebugUtils.LogError. Warning,
                            // normal and unknown types are discarded when the list is cleared
                            // afterwards.
                            switch( st_log.m_type )
                            {
                                case (int)eDebugLogLevel.ERROR:
                                    // エラーログ
                                    DebugUtils.LogError( st_log.m_log );
                                    break;

                                case (int)eDebugLogLevel.WARNING:
                                    // ワーニングログ
                                    break;

                                case (int)eDebugLogLevel.NORMAL:
                                    // ノーマルログ
                                    break;

                                default:
                                    // スルー
                                    break;
                            }
                        }
                    );

                    // 保留ログクリア
                    LogDelay.m_inst.m_listLog.Clear();
                }
            }
        }
    }
}
