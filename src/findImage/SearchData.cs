/*
 * Holds one search image as reduced copies at four square target sizes. SetImage locks the source
 * as 24-bit RGB and, for each size, gets the reduced dimensions from ImageProcess and resizes into
 * that size's byte buffer. It keeps a Bitmap of the largest size for the thumbnail list, then
 * flips each buffer vertically. The constructor preallocates every buffer, so SetImage only writes
 * into existing arrays. available turns true once all sizes are filled.
 */
using System.Drawing;
using System.Drawing.Imaging;
using IxbeLio;

namespace findImage
{
    // 検索対象データを格納するためのクラス
    public class SearchData
    {
        MainWindow mainWindow;
        MyTabPage tabPage;
        public Bitmap thumbnail { get; private set; }     // 検索対象データ（画像）
        public int[] width;	 // 横サイズ(ピクセル単位)、縮小したサイズごとに格納されている。
        public int[] height;	 // 縦サイズ(ピクセル単位)、縮小したサイズごとに格納されている。

        public byte[][] data2D;
         // 	data2D[x]   縮小したサイズごとの画像データ
        public bool enable { get; private set; }		 // 検索データ準備OK：true
        public string searchFileName { get; private set; }	 // 検索データ連続検索ではここからファイル名をもらう

        public bool available { get; private set; }      // 画像が読み込まれているか
        
        /// <summary>
        /// SetImage treats the last entry as the thumbnail size, so any larger size added here must
        /// stay at the end.
        /// </summary>
        public readonly int[] THUMBNAIL_SIZE = new int[] { 48, 64, 80, 96 };
        
        public SearchData(MainWindow mainWindow, MyTabPage tabPage)
        {
            this.mainWindow = mainWindow;
            this.tabPage = tabPage;

	        searchFileName = null;		// 検索データ連続検索ではここからファイル名をもらう
	        enable = false;		// 検索データ準備OK：true
	        data2D = new byte [THUMBNAIL_SIZE.Length][];
	        available = false;
	        for (int i = 0; i < THUMBNAIL_SIZE.Length; ++i)
	        {
	        	// This is 3 bytes per pixel, so size 48 gets 3*48*48 = 6912 bytes. SetImage writes
	        	// rows of smallWidth*3 bytes, so the reduced image must fit in this buffer.
	        	data2D[i] = new byte[3 * THUMBNAIL_SIZE[i] * THUMBNAIL_SIZE[i]];
	        }
            width = new int[THUMBNAIL_SIZE.Length];
            height = new int[THUMBNAIL_SIZE.Length];
        }

        public void SetImage(Bitmap bmp)
        {
            // LockBits converts any source format to 24bpp RGB. The lock is held until UnlockBits
            // after the loop because every size reads from Scan0.
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            
            for (int i = 0; i < THUMBNAIL_SIZE.Length; ++i)
            {
                // 大きめの画像なら縮小し小さめの画像ならトリミングして正方形に整形する。
                int smallWidth;
                int smallHeight;
                int size = THUMBNAIL_SIZE[i];

                // 引数で渡されたサイズに縮小した時の縦横サイズを求める
                ImageProcess.CalcSmallSize(bmp.Width, bmp.Height, size, out smallWidth, out smallHeight);
                width[i] = smallWidth;
                height[i] = smallHeight;
                
                // 縮小した画像を生成する
                ImageProcess.resizeImage(bmpData.Scan0, bmpData.Width, bmpData.Height, bmpData.Stride,
                                            data2D[i], smallWidth, smallHeight, smallWidth * 3);
                
                // 最大サイズ（96x96）の画像はサムネイル一覧画面で使うので、
                // Bitmapオブジェクトもthumbnailに格納しておく。
                if (size == THUMBNAIL_SIZE[THUMBNAIL_SIZE.Length - 1])
                {
                    thumbnail = new Bitmap(smallWidth, smallHeight);
                    // This runs before flipud, so the thumbnail Bitmap is built from the buffer in
                    // its unflipped row order.
                    ImageProcess.resizeImage(data2D[i], smallWidth, smallHeight, smallWidth * 3, thumbnail);
                }
                
                // 画像を上下反転する（Bitmapの画像データは上下が反転した状態で格納される）
                ImageProcess.flipud(data2D[i], smallWidth*3, smallHeight);
            }

            bmp.UnlockBits(bmpData);


            // 画像を読み込んことを示すフラグを真にする
            available = true;
        }
    }
}
