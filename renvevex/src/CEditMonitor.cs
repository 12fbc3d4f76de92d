/*
 * Keeps a dirty flag that callers set and clear explicitly, plus one change list created with the
 * monitor and kept for its lifetime.
 */
namespace renvevex
{
	/// <summary>
	/// Summary description for CEditMonitor.
	/// </summary>
	internal class CEditMonitor
	{
		private	bool	mbIsDirty = false;
		private CAttributeChangeList	moChangeLog;

		
		public	CAttributeChangeList	ChangeLog
		{
			get
			{
				return moChangeLog;
			}
		}

		public	bool	IsDirty
		{
			get
			{
				return mbIsDirty;
			}
		}

		public	void	SetDirtyFlag()
		{
			this.mbIsDirty = true;
		}

		public	void	ResetDirtyFlag()
		{
			this.mbIsDirty = false;
		}

		public CEditMonitor()
		{
			moChangeLog = new CAttributeChangeList();
		}
	}
}
