/*
 * Searches a folder tree breadth-first for .sue catalog files on a BackgroundWorker thread. It
 * scores every thumbnail whose size matches a reference image held by a tab page. Init seeds the
 * folder queue and turns the tab pages' reference sizes into a linked list. Run is used as the
 * DoWork handler: it walks the queue, and CheckCatalog compares each matching thumbnail through
 * CalcCorrMAE and hands the score to the page that owns it. Code on the worker thread reaches the
 * window only through Invoke; Init must be called before Run, and Clear acts only after a run has
 * started.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace findImage
{
    public class Search
    {
        private MainWindow mainWindow;
        private TabControl tabControl;
        /// <summary>
        /// Folders waiting to be scanned. The folder at the head stays queued while it is scanned
        /// and is removed only afterwards. A cancelled run leaves entries behind, which the
        /// three-argument Init clears.
        /// </summary>
        private Queue<string> queFolder = new Queue<string>();
        public bool canClear { get; private set; }
        /// <summary>
        /// Head of a singly linked list with one entry per available tab page and thumbnail size,
        /// rebuilt by each Init call. It is null when no page is available, and then every catalog
        /// record is only skipped.
        /// </summary>
        private SizeData sizeList;
        public class SizeData
        {
            public int width;
            public int height;
            public MyTabPage tabPage;
            /// <summary>
            /// Index into the page's SearchData width, height and data2D arrays for this entry.
            /// </summary>
            public int n;
            public SizeData next;
        }

        private static Search instance = null;
        private Search()
        {
            canClear = false;
        }
        /// <summary>
        /// Lazily creates the single shared instance on the first call and returns that same
        /// instance afterwards.
        /// </summary>
        public static Search GetInstance()
        {
            if (instance == null)
            {
                instance = new Search();
            }
            return instance;
        }
        public void Init(MainWindow mainWindow, TabControl tabControl, string searchFolder)
        {
            queFolder.Clear();
            queFolder.Enqueue(searchFolder);
            Init(mainWindow, tabControl);
        }
        public void Init(MainWindow mainWindow, TabControl tabControl)
        {
            this.mainWindow = mainWindow;
            this.tabControl = tabControl;
            sizeList = null;
            // Walks every control except the last, from the second-to-last down to the first, so
            // every control before the last must be a MyTabPage or the cast throws. Each entry is
            // pushed onto the front, so the finished list starts with the first page's entries.
            for (int i = tabControl.Controls.Count - 2; i >= 0; i--)
            {
                MyTabPage page = (MyTabPage)tabControl.Controls[i];
                SearchData data = page.searchData;
                if (!data.available)
                {
                    continue;
                }
                // One entry per thumbnail size of the page, so a page with three sizes adds three
                // entries.
                for (int n = 0; n < data.THUMBNAIL_SIZE.Length; n++)
                {
                    SizeData s = new SizeData();
                    s.width = data.width[n];
                    s.height = data.height[n];
                    s.tabPage = page;
                    s.n = n;
                    s.next = sizeList;
                    sizeList = s;
                }
            }
        }
        public void Clear()
        {
            // There is nothing to clear until Run has set canClear, and after a clear a second
            // call does nothing until the next run.
            if (!canClear)
            {
                return;
            }
            // Same range as Init: every page except the last control.
            for (int i = 0; i < tabControl.Controls.Count - 1; i++)
            {
                MyTabPage page = (MyTabPage)tabControl.Controls[i];
                page.Clear();
            }
            canClear = false;
        }

        /// <summary>
        /// Execute Search.
        /// icon format: 16 or 24 bit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Run(object sender, DoWorkEventArgs e)
        {
            // Set first so that Clear still works if this run is cancelled at once.
            canClear = true;
            // Kept in fields because isCancel and CheckCatalog need the worker and the event deep
            // inside the scan.
            bgWorker = sender as BackgroundWorker;
            bgEvent = e;
            SearchFolder();
        }

        /// <summary>
        /// Folder search by FIFO
        /// </summary>
        private void SearchFolder()
        {
            while (queFolder.Count > 0)
            {
                // 1. cancel
                if (isCancel())
                {
                    return;
                }
                // 2. get a folder from the head of queue. (do not dequeue)
                String searchingFolder = queFolder.Peek();
                // 3. Display Searching folder
                InvokeSetSearchingDir(searchingFolder);
                // 4. search .SUE catalogs in the searching folder
                try
                {
                    // If listing the folder throws, the outer catch drops only its files, and its
                    // subfolders are still queued below.
                    String[] targetFiles = Directory.GetFiles(searchingFolder);
                    foreach (String fname in targetFiles)
                    {
                        // 1. cancel
                        if (isCancel())
                        {
                            return;
                        }
                        //  4-1. if .SUE catalog, call CheckCatalog()
                        if (Path.GetExtension(fname).ToLower() == ".sue")
                        {
                            // a broken catalog is reported and skipped; the other catalogs are still read
                            try
                            {
                                // True means CheckCatalog saw a cancellation, so the whole search
                                // stops at once without reporting 100%.
                                if (CheckCatalog(fname))
                                {
                                    return;
                                };
                            }
                            catch (Exception)
                            {
                                // Invoke waits until the window has shown the message before the
                                // scan goes on.
                                mainWindow.Invoke(new MethodInvoker(() => mainWindow.DrawMessage("\"" + fname + "\"を読めませんでした。" + "\n")));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // 5. add all folders into queue.
                try
                {
                    // Subfolders are queued only after this folder's files are done, so all
                    // folders of one depth come before any deeper one.
                    String[] folders = Directory.GetDirectories(searchingFolder);
                    foreach (String d in folders)
                    {
                        queFolder.Enqueue(d);
                    }
                }
                catch (Exception)
                {
                }
                // 6. get out the searching folder from queue.
                queFolder.Dequeue();
            }
            //100%
            bgWorker.ReportProgress(100);
        }
        BackgroundWorker bgWorker;
        DoWorkEventArgs bgEvent;

        /// <summary>
        /// Checking thumbnails in the Catalog
        /// </summary>
        private bool CheckCatalog(string fname)
        {
            // The catalog size in bytes is the divisor for progress. An empty or non-catalog file
            // makes ReadHeader fail at once, so the division is never reached with zero.
            FileInfo fi = new FileInfo(fname);
            long total = fi.Length;
            using (SusieCat susieCat = new SusieCat(fname))
            {
                while (susieCat.ReadHeader())
                {
                    if (isCancel())
                    {
                        return true;
                    };
                    // Percent of the catalog read so far: for example, 5000 of 20000 bytes gives
                    // 25.
                    int progress = (int)(susieCat.CurrentPosition() * 100 / total);
                    bgWorker.ReportProgress(progress);
                    int width = susieCat.width;
                    int height = susieCat.height;
                    // Several entries can share one size. isRead makes the body be read once and
                    // reused for all of them, and it also decides whether the record must be
                    // skipped.
                    bool isRead = false;
                    for (SizeData s = sizeList; s != null; s = s.next)
                    {
                        if (s.width == width && s.height == height)
                        {
                            if (isCancel())
                            {
                                return true;
                            };
                            if (!isRead)
                            {
                                isRead = true;
                                susieCat.ReadBody();
                            }
                            // The thumbnail is compared with this entry's reference image of the
                            // same dimensions.
                            double f = CalcCorrMAE(susieCat.image, s.tabPage.searchData.data2D[s.n], width, height);
                            s.tabPage.CheckImage(f, susieCat, fname);
                        }
                    }
                    if (!isRead)
                    {
                        susieCat.SkipBody();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 1 minus the mean absolute byte difference over width*height*3 bytes divided by
        /// 255. Identical images give 1.0, and every byte differing by 51 gives 1 - 51/255 = 0.8.
        /// Non-positive sizes, null arrays or arrays shorter than needed give 0.
        /// </summary>
        private unsafe double CalcCorrMAE(byte[] img1, byte[] img2, int width, int height)
        {
            double dif = 0.0;
            if (width <= 0 || height <= 0 || img1 == null || img2 == null)
            {
                return dif;
            }
            long needed = (long)width * height * 3;
            if (img1.Length < needed || img2.Length < needed)
            {
                return dif;
            }
            fixed (byte* p1 = img1, p2 = img2)
            {
                int d = 0;
                int n = width * height * 3;
                byte* pp1 = p1, pp2 = p2;
                for (int i = 0; i < n; i++)
                {
                    int a = *pp1++;
                    int b = *pp2++;
                    if (a > b) { d += a - b; } else { d += b - a; }
                }
                dif = 1.0 - d / (255.0 * n);
            }
            return dif;
        }

        /// <summary>
        /// Rounds the score up to two decimals, cubes it and rounds up to a whole percent, so 0.5
        /// becomes 0.125 and then "13%".
        /// </summary>
        public static string corr2string(double corr)
        {
            double roundedCorr = Math.Ceiling(corr * 100) / 100.0;
            return Math.Ceiling(roundedCorr * roundedCorr * roundedCorr * 100).ToString() + "%";
        }

        /// <summary>
        /// Setting Cancel on the event marks the worker's run as cancelled when DoWork returns.
        /// Every caller returns at once when this is true.
        /// </summary>
        private bool isCancel()
        {
            if (bgWorker.CancellationPending)
            {
                bgEvent.Cancel = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Run executes on the worker thread, so the window is updated through Invoke, which blocks
        /// until the UI thread has done the update.
        /// </summary>
        void InvokeSetSearchingDir(String str)
        {
            mainWindow.Invoke(new MethodInvoker(() => mainWindow.SetSearchingDir(str)));
        }
    }
}
