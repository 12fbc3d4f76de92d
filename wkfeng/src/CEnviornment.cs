/*
 * Holds named string settings in insertion order and lets one caller freeze them. Locking issues a
 * handle and switches to read-only, and only that same handle switches back to editable. Writes
 * are refused while read-only, so set values before locking. The service Start and Stop only
 * record state and never lock or unlock.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;

using Renrato.Common;

namespace wkfeng
{
      public class CEnviornment : wkflib.IService
      {
		private const int BLOCK_SIZE = 20;
		private const string ENVIORNMENT_SERVICE = "EnviornmentService";

            /// <summary>
            /// Keys use default string equality, so they are case-sensitive and untrimmed: "Root"
            /// and "ROOT" are two separate entries.
            /// </summary>
            private OrderedDictionary mcolEnviornmentVar;
            private wkfEditModeEnum meEditMode;
            /// <summary>
            /// An empty value means unlocked; IsLocked and UnlockEnviornment test only its length.
            /// </summary>
            private string msLockHandle = "";

		private wkflib.EnumServiceState meState;
	
            public CEnviornment()
            {
                  mcolEnviornmentVar = new OrderedDictionary();
                  // Edit mode has to be set before the seeding calls below, because
                  // SetEnviornmentVariable refuses every write in read-only mode.
                  meEditMode = wkfEditModeEnum.emEdit;

				//By default, setup basic enviornment variables

				SetEnviornmentVariable("ROOT_FOLDER", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				SetEnviornmentVariable("CONFIGFILE_NAME", "config.ini");
            }

            public bool IsLocked
            {
                  get
                  {
                        return (msLockHandle.Length > 0);
                  }
            }

            public wkfEditModeEnum EditMode
            {
                  get
                  {
                        return meEditMode;
                  }
            }

            public string LockEnviornment()
            {
                  // A second lock attempt gets an empty string instead of a new handle, so the
                  // first holder's handle stays the only one that unlocks.
                  if (IsLocked)
                        return "";

                  msLockHandle = modGeneral.GetGUID();
                  meEditMode = wkfEditModeEnum.emReadOnly;

                  return msLockHandle;
            }

            public bool UnlockEnviornment(string psLockHandle)
            {
                  bool bUnlocked = false;

                  // With no lock held, any handle, even a wrong one, returns true; with a lock
                  // held, only an exact case-sensitive match clears it.
                  if (msLockHandle.Length != 0)
                  {
                        if (msLockHandle == psLockHandle)
                        {
                              meEditMode = wkfEditModeEnum.emEdit;
                              msLockHandle = "";
                              bUnlocked = true;
                        } else
                              bUnlocked = false;
                  } else
                        bUnlocked = true;

                  return bUnlocked;
            }

            public bool SetEnviornmentVariable(string psKey, string psValue)
            {
                  if (meEditMode == wkfEditModeEnum.emReadOnly)
                  {
                        // If RaiseError returns, the write is skipped and false is returned.
                        modErrorHandling.RaiseError(modErrorNumbers.CANNOT_SET_ENVIORNMENT_VARIABLE_WHEN_WORKFLOW_SERVICE_ISRUNNING,
                              "Enviornment: SetEnviornmentVariable Function");
                        return false;
                  }

                  // A null, empty or whitespace-only key is rejected with false, while a key such
                  // as " A" is stored with its spaces.
                  if ((psKey == null) || (psKey.Trim().Length == 0))
                  {
                        return false;
                  }

                  // Checking first avoids the exception OrderedDictionary.Add throws for an
                  // existing key; an existing entry keeps its position and takes the new value.
                  if (EnviornmentVariableExist(psKey) == false)
                  {
                        mcolEnviornmentVar.Add(psKey, psValue);
                  } else {
                        mcolEnviornmentVar[psKey] = psValue;
                  }

                  return true;
            }

            public string GetEnviornmentVariable(string psKey)
            {
                  // A missing key yields null, not an exception.
                  return (string)mcolEnviornmentVar[psKey];
            }

            public bool EnviornmentVariableExist(string psKey)
            {
                  return mcolEnviornmentVar.Contains(psKey);
            }

		#region IService Members

		string wkflib.IService.ServiceName
		{
			get 
			{
				return ENVIORNMENT_SERVICE;
			}
		}

		wkflib.EnumServiceState wkflib.IService.State
		{
			get 
			{
				return meState;
			}
		}

		bool wkflib.IService.Start(wkflib.IServiceManager pServiceManager)
		{
			meState = wkflib.EnumServiceState.sActive;
			return true;
		}

		bool wkflib.IService.Stop()
		{
			meState = wkflib.EnumServiceState.sInactive;
			return true;
		}

		#endregion
	}
}
