/*
 * Static logging facade over LoggerImpl. log creates the logger on first use, dispatches by level
 * constant, and ignores unknown levels and logging failures. setConsoleLogging replaces the logger
 * with one using the new setting. The stored level is read only by isDebugEnabled, which stays
 * false until a logger exists and is true when the logger reports debug or the level is DEBUG.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.analytics.openusage.impl {
public class Logger {
    public Logger() {}

    public const int DEBUG = 1;
    public const int INFO = 2;
    public const int WARN = 4;
    public const int ERROR = 8;
    
    private static LoggerImpl logger = null;

    private static bool consoleLog = false;
    
    private static int loggingLevel = INFO;
    
//
// supported APIs
//
public static void log(int level, String msg) {
    if(logger == null ) {
        initializeLogger();
    }
    
    try {
        switch (level)
        {
            case Logger.DEBUG :
                logger.Debug( msg );
                break;
            case Logger.INFO :
                logger.Info( msg );
                break;
            case Logger.WARN :
                logger.Warn( msg );
                break;
            case Logger.ERROR :
                logger.Error( msg );
        break;
        }
    } catch (Exception) {
    }
}
    
    
    
//
// internal implementations
//

public static void setConsoleLogging(bool on) {
    consoleLog = on;
    logger = new LoggerImpl(consoleLog);
}

public static void setLoggingLevel(int level) {
    loggingLevel = level;
}
    
protected static void initializeLogger() {
    logger = new LoggerImpl(consoleLog);    
}
    
public static bool isDebugEnabled() {
    return logger != null && (logger.isDebugEnabled() || loggingLevel == DEBUG);
    }
}
}
