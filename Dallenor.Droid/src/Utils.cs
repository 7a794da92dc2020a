/*
 * Converts between dp and pixels by the display density, truncating the result: at density 2.5, 10
 * dp is 25 px and 3 px is 1 dp.
 */
using Android.Content.Res;

namespace Dallenor.Droid {
  class Utils {
    public static int ConvertPixelsToDp (float pixelValue, Resources res) {
      var dp = (int) (pixelValue / res.DisplayMetrics.Density);
      return dp;
    }

    public static int ConvertDpToPixels (float dpValue, Resources res) {
      var px = (int) (dpValue * res.DisplayMetrics.Density);
      return px;
    }
  }
}
