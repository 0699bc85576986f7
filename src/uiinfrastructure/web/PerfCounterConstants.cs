/*
 * Holds two counter numbers as public static fields, which any code can reassign at run time.
 */
namespace com.dalrilia.uiinfrastructure.web {
    public class PerfCounterConstants {
        
        public static int PORTALPAGESPERF_GATEWAY_PAGES = 4;
        
        public static int PORTALPAGESPERF_TOTAL_HITS = 12;
        
        public PerfCounterConstants() {
        }
    }
}
