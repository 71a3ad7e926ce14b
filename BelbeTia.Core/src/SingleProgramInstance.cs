using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using BelbeTia.Core.Win32;

namespace BelbeTia.Core
{
    /// <summary>
    /// Controls the execution of this program, such that only one instance is allowed.
    /// </summary>
    public class SingleProgramInstance : IDisposable
    {
        #region Member Variables

        // keeps track of the handle of the sharedMemory
        private static MemoryMappedFile sharedMemory;
        // handle/controller of all the instances
        private Mutex mutex;
        // defines whether the mutex was newly created by this instance
        private bool newMutexCreated;
        // defines the name of the shared memory file
        private string filename;
        // the window object to listen for data from other instances
        private HiddenForm hiddenWindow;
        #endregion

        #region Event Handlers

        // event handler
        public event DataReceivedEventHandler DataReceived;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the SingleProgramInstance 
        /// </summary>
        public SingleProgramInstance()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true if this is the only running instance of Comrade.
        /// </summary>
        public bool IsSingleInstance
        {
            get
            {
                return this.newMutexCreated;
            }
        }

        /// <summary>
        /// Send/receive data from this handle
        /// </summary>
        /// <param name="identifier"></param>
        public bool SetFirstInstance(string identifier)
        {
            // The window name is built before the null check below, so a null identifier gives the
            // name "Window", which matches the empty-string mutex name used after the check.
            hiddenWindow = new HiddenForm(identifier + "Window");
            hiddenWindow.DataReceived += new DataReceivedEventHandler(hiddenWindow_DataReceived);
            if (identifier == null)
            {
                identifier = string.Empty;
            }
            string mutexName = "Local\\" + identifier;
            // Requests initial ownership. newMutexCreated is true only if this process created
            // the named mutex, and that flag decides everything else this class does. "Local\"
            // limits the mutex to the current session.
            this.mutex = new Mutex(true, mutexName, out this.newMutexCreated);
            // A second instance must not listen for data, so it unhooks and closes its hidden
            // window. RaiseOtherProcess still calls Send on that window afterwards.
            if (!IsSingleInstance)
            {
                hiddenWindow.DataReceived -= new DataReceivedEventHandler(hiddenWindow_DataReceived);
                hiddenWindow.Close();
            }
            // The shared memory name comes from the mutex name, so every instance using the same
            // identifier finds the same handle.
            this.filename = mutexName + "memmap";
            return IsSingleInstance;
        }

        /// <summary>
        /// Callback from HiddenForm, just forward it to our listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void hiddenWindow_DataReceived(object sender, DataReceivedEventArgs e)
        {
            if (DataReceived != null)
            {
                DataReceived(this, e);
            }
        }

        /// <summary>
        /// Set current active window
        /// </summary>
        /// <param name="handle"></param>
        public void SetFirstInstance(IntPtr handle)
        {
            // Only the first instance publishes its window handle. A zero handle would tell later
            // instances that there is nothing to raise.
            if (!this.newMutexCreated || handle == IntPtr.Zero)
            {
                return;
            }

            lock (typeof(SingleProgramInstance))
            {
                if (SingleProgramInstance.sharedMemory == null)
                {
                    // The mapping is 8 bytes, enough for a 64-bit window handle. It is created
                    // once per process and shared through a static field.
                    SingleProgramInstance.sharedMemory =
                        MemoryMappedFile.CreateMMF(
                        this.filename, MemoryMappedFile.FileAccess.ReadWrite, 8);
                }
                SingleProgramInstance.sharedMemory.WriteHandle(handle);
            }
        }
        /// <summary>
        /// Switch window to an already active window
        /// </summary>
        /// <param name="commandline"></param>
        /// <returns></returns>
        public IntPtr RaiseOtherProcess(string commandline)
        {
            IntPtr raiseHandle = IntPtr.Zero;

            lock (typeof(SingleProgramInstance))
            {
                // A zero result means there is no published handle, and the window-raising step is
                // skipped.
                raiseHandle = MemoryMappedFile.ReadHandle(this.filename);
            }
            if (raiseHandle != IntPtr.Zero)
            {
                // Restore window if minimised. Do not restore if already in
                // normal or maximised window state, since we don't want to 
                // change the current state of the window.
                if (Win32.Win32Helper.IsIconic(raiseHandle))
                {
                    Win32.Win32Helper.
                        ShowWindow(
                        raiseHandle, Win32.ShowWindowCmds.SW_SHOWNORMAL);
                }
                else
                {
                    Win32.Win32Helper.ShowWindow(raiseHandle, Win32.ShowWindowCmds.SW_SHOW);
                }

                // Set foreground window.
                Win32.Win32Helper.SetForegroundWindow(raiseHandle);

            }
            // The command line is sent even when no handle was found, so the running copy can
            // still receive it.
            hiddenWindow.Send(commandline);
            return raiseHandle;
        }

        /// <summary>
        /// This is for closing the current instance
        /// </summary>
        public void Dispose()
        {
            // dispose the hidden window if it exists
            if (hiddenWindow != null)
            {
                hiddenWindow.Dispose();
                hiddenWindow = null;
            }
            // if mutex file also created, then clear the mutex
            if (this.newMutexCreated)
            {
                // Release only when this instance created, and so owns, the mutex. ReleaseMutex
                // must run on the thread that owns the mutex, or it throws.
                this.mutex.ReleaseMutex();
            }
            // every instance closes its own handle of the mutex
            if (this.mutex != null)
            {
                this.mutex.Close();
                this.mutex = null;
            }
            // if shared memory for that mutex created, then close that too
            if (SingleProgramInstance.sharedMemory != null)
            {
                // The shared memory is static, so disposing any instance closes it for the whole
                // process.
                SingleProgramInstance.sharedMemory.Dispose();
                SingleProgramInstance.sharedMemory = null;
            }
        }
        #endregion
    }


}
