/*
 * Holds one access-control entry: a security principal, kept as a CSecurityObjectProxy, paired
 * with a permission bit mask. Once the entry is registered (loaded from a row, or given a nonzero
 * ID) and has a principal, that principal can no longer be replaced. Bits are added through
 * PermissionBitMask and removed through ResetPermissionBit or ResetPermissionBitMask.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CAce : ISerializable
	{
		private CSecurityObjectProxy moSecurityPrincipal;

		private PermissionEnum mlPermissionBitMask;

		private bool mbRegistered;

		public ISecurityPrincipal SecurityPrincipal
		{
			get
			{
				return this.moSecurityPrincipal;
			}
			set
			{
				CLoadFromSecurityPrincipalObj cLoadFromSecurityPrincipalObj;
				ISerializable serializable;
				// Assignments made after the entry is registered and has a principal are ignored
				// without error.
				if (this.moSecurityPrincipal == null || !this.mbRegistered)
				{
					if (value is CSecurityObjectProxy)
					{
						this.moSecurityPrincipal = (CSecurityObjectProxy)value;
					}
					else if (value != null)
					{
						serializable = (ISerializable)value;
						// A principal that is not a proxy must already be persisted: a new or
						// deleted one raises error 8407, and any other is loaded into a proxy
						// through CLoadFromSecurityPrincipalObj.
						if (((IPersistData)serializable).Status == ObjectStatus.osNew || ((IPersistData)serializable).Status == ObjectStatus.osDeleted)
						{
							modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_NOT_REGISTERED, "CAce:SecurityPrincipal", new string[] { value.Name });
						}
						else
						{
							if (this.moSecurityPrincipal == null)
							{
								this.moSecurityPrincipal = new CSecurityObjectProxy();
							}
							serializable = this.moSecurityPrincipal;
							cLoadFromSecurityPrincipalObj = new CLoadFromSecurityPrincipalObj()
							{
								SecurityPrincipal = value
							};
							serializable.Deserialize(cLoadFromSecurityPrincipalObj);
						}
					}
					else
					{
						throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
					}
				}
			}
		}

		public PermissionEnum PermissionBitMask
		{
			get
			{
				return this.mlPermissionBitMask;
			}
			set
			{
				// Setting ORs the value in, so it only adds bits: mask 0b0100 set with 0b0001
				// becomes 0b0101.
				this.mlPermissionBitMask = this.mlPermissionBitMask | value;
			}
		}

		public PermissionEnum ResetPermissionBit
		{
			set
			{
				// ANDing first keeps only the bits that are set, so the XOR clears them without
				// turning others on: mask 0b0110 reset by 0b0011 gives 0b0010, then 0b0100.
				PermissionEnum permissionEnum = this.mlPermissionBitMask & value;
				this.mlPermissionBitMask = this.mlPermissionBitMask ^ permissionEnum;
			}
		}

		public CAce()
		{
		}

		public void ResetPermissionBitMask()
		{
			this.mlPermissionBitMask = PermissionEnum.pNone;
		}

		void ISerializable.Deserialize(IArguments poArgument)
		{
			CLoadIDArg cLoadIDArg;
			DataRow fields;
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset cLoadFromDataset = poArgument as CLoadFromDataset;
				this.mbRegistered = true;
				fields = cLoadFromDataset.Fields;
				if (this.moSecurityPrincipal == null)
				{
					this.moSecurityPrincipal = new CSecurityObjectProxy();
				}
				this.moSecurityPrincipal.ID = Convert.ToInt32(fields["PrincipalID"]);
				CSecurityObjectProxy name = this.moSecurityPrincipal;
				object item = fields["PrincipalIDName"];
				name.Name = (item != null ? item.ToString() : null) ?? "";
				this.moSecurityPrincipal.PrincipalType = (SecurityPrincipalTypeEnum)Convert.ToInt32(fields["PrincipalType"]);
				this.mlPermissionBitMask = (PermissionEnum)Convert.ToInt32(fields["PermissionBitMask"]);
			}
			else if (poArgument is CLoadIDArg)
			{
				cLoadIDArg = poArgument as CLoadIDArg;
				// An ID of "0" leaves the entry unregistered, so its principal can still be
				// replaced.
				this.mbRegistered = cLoadIDArg.ID != 0.ToString();
			}
		}

		string ISerializable.Serialize()
		{
			return string.Empty;
		}

		public bool HasPermission(PermissionEnum pePermission)
		{
			// True if any requested bit is present: asking for 0b0011 passes when only 0b0001 is
			// granted.
			return ((int)this.mlPermissionBitMask & (int)pePermission) != 0;
		}
	}
}
