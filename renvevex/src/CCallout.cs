/*
 * Dispatches one kind of record event, for one entity kind and one database, to a list of
 * subscriber handlers. Deserialize fills the list from a callout XML fragment, and the Before and
 * After methods are then called around the action. Each call builds a fresh session context and a
 * fresh object context, and passes them to every subscriber whose HandleAllEvents is set or whose
 * EntityTypeCode matches. Before-methods stop at the first subscriber that does not answer
 * Continue and raise error 8471 on Abort, answering null, on which the caller ends the save;
 * after-methods call every match and ignore handler exceptions. BeforeUpdate also hands each
 * subscriber record to handlers that implement ISubscriberCtx.
 */
using System;
using Renrato.Dms.CalloutBase;
namespace renvevex
{

public class CCallout: IXMLSerializer
	{
		
		private string msCalloutID = String.Empty;
		private int mlDBId;
		private CalloutEventTypeEnum meCalloutEventType;
		private CalloutEntityTypeEnum meEntityType;
		private CCalloutSubscribers moSubscribers;
		/// <summary>
		/// Subscriber count at the last HasGlobalSubscribers scan; when the current count differs,
		/// the property rescans the list.
		/// </summary>
		private int mlSubscriberCountCache;
		private bool mbHasGlobalSubscribers;
		/// <summary>
		/// Shared by every AfterUpdate call to evaluate subscriber filters; it holds evaluation
		/// state only for the length of one EvalAttributeChangeExp call.
		/// </summary>
		private CCalloutFilterAnalyser moFilterAnalyser;
		private string msDBGUID = String.Empty;
		public string CalloutID {
			get {
				// Built once on first read and then kept, so DBGUID, EntityType and
				// CalloutEventType must be set before the first read. Example: DBGUID "AB", entity
				// type 2 and event 5 give "ab::2_5".
				if (string.IsNullOrEmpty(msCalloutID)) {
					msCalloutID = (msDBGUID + "::" + ((int)meEntityType).ToString() + "_" + ((int)meCalloutEventType).ToString()).ToLower();
				}
				return msCalloutID;
			}
		}

		public string DBGUID {
			get { return msDBGUID; }
			set { msDBGUID = value; }
		}

		public int DBID {
			get { return mlDBId; }
			set { mlDBId = value; }
		}

		public CalloutEventTypeEnum CalloutEventType {
			get { return meCalloutEventType; }
			set { meCalloutEventType = value; }
		}

		public CalloutEntityTypeEnum EntityType {
			get { return meEntityType; }
			set { meEntityType = value; }
		}

		public CCalloutSubscribers Subscribers {
			get { return moSubscribers; }
		}

		public bool HasGlobalSubscribers {
			get {
				// Rescans only when the count has changed since the last scan. The flag is only
				// ever ORed, so once it is true it stays true, and the scan stops at the first
				// subscriber with HandleAllEvents. Example: with a cache of 0 and three
				// subscribers where the second handles all events, the loop stops at the second,
				// the flag becomes true and the cache becomes 3.
				if (mlSubscriberCountCache != moSubscribers.Count) {
					
					foreach (CCalloutSubscriber s in moSubscribers) {
						mbHasGlobalSubscribers = mbHasGlobalSubscribers || s.HandleAllEvents;
						if (mbHasGlobalSubscribers) {
							break;
						}
					}
					mlSubscriberCountCache = moSubscribers.Count;
				}
				return mbHasGlobalSubscribers;
			}
		}

		/// <summary>Checks whether at least one subscriber subscribes to the entity type with <paramref name="plEntityTypeCode"/> </summary>
		public bool IsSubscribed(int plEntityTypeCode) {
			bool isSubscribedRet = default;
			// Returns true at the first subscriber whose code equals the argument. HandleAllEvents
			// is not considered, and with no subscribers the loop never runs, so false is
			// returned.
			foreach (var subscriber in moSubscribers) {
				isSubscribedRet = ((CCalloutSubscriber)subscriber).EntityTypeCode == plEntityTypeCode;
				if (isSubscribedRet) {
					break;
				}
			}
			return isSubscribedRet;
		}

		public CCallout() : base() {
			moSubscribers = new CCalloutSubscribers();
			moFilterAnalyser = new CCalloutFilterAnalyser();
		}

		public void Deserialize(string psXML) {
			CCalloutSubscriber oSubscriber = null;
			
			
			// Replaces any subscribers loaded by an earlier call.
			moSubscribers.Clear();
			mbHasGlobalSubscribers = false;
			
			var oXML = new System.Xml.XmlDocument();
			
			oXML.LoadXml(psXML);
			
			// Expects a root callout element with dbid, event and entitytype attributes. If an
			// attribute is missing, GetNamedItem returns null and the InnerText read throws; a
			// non-numeric dbid makes Convert.ToInt32 throw FormatException.
			var oNode = oXML.SelectSingleNode("/callout");
			
			mlDBId = Convert.ToInt32(oNode.Attributes.GetNamedItem("dbid").InnerText);
			var sCalloutEvent = oNode.Attributes.GetNamedItem("event").InnerText.ToLower();
			var sEntityType = oNode.Attributes.GetNamedItem("entitytype").InnerText.ToLower();
			
			oNode = null;
			
			// The event and entity type names were lower-cased above before moddmsHelper maps them
			// to the enums.
			meCalloutEventType = moddmsHelper.GetCalloutTypeFromString(sCalloutEvent);
			meEntityType = moddmsHelper.GetEntityTypeFromString(sEntityType);
			
			var oSubscriptions = oXML.SelectNodes("/callout/subscription");
			if (oSubscriptions != null) {
				foreach (System.Xml.XmlNode oNode_loopVariable in oSubscriptions) {
					oNode = oNode_loopVariable;
					// Each subscription element becomes a COM-assembly subscriber with no filter,
					// so AfterUpdate calls it on every type match. The onerror attribute is read
					// as the numeric value of ErrorModeEnum.
					oSubscriber = new CCalloutSubscriber();
					oSubscriber.AssemblyType = AssemblyTypeEnum.atComAssembly;
					oSubscriber.Assembly = oNode.Attributes.GetNamedItem("assembly").InnerText;
					oSubscriber.ClassID = oNode.Attributes.GetNamedItem("class").InnerText;
					oSubscriber.ErrorMode = (ErrorModeEnum)Convert.ToInt32(oNode.Attributes.GetNamedItem("onerror").InnerText);
					oSubscriber.EntityTypeCode = Convert.ToInt32(oNode.Attributes.GetNamedItem("entitytypecode").InnerText);
					oSubscriber.Filter = null;
					moSubscribers.Add(oSubscriber);
					mbHasGlobalSubscribers = mbHasGlobalSubscribers || oSubscriber.HandleAllEvents;
				}
				
				// Aligns the count cache with the flag gathered in the loop, so
				// HasGlobalSubscribers does not rescan.
				mlSubscriberCountCache = moSubscribers.Count;
			}
		}

		public string Serialize() {
			return string.Empty;
		}

		public IEntity BeforeDelete(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			IEntity loRetEntity = null;
			string lsErrMessages = string.Empty;
			CCalloutSubscriber loSubscriber = null;
			CalloutReturnValue le = CalloutReturnValue.Continue;
			
			// The object context resolves an entity proxy, so the entity returned below may be a
			// different object from loEntity.
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			foreach (object oSubscriber in moSubscribers) {
				loSubscriber = (CCalloutSubscriber)oSubscriber;
				// Subscribers run in list order; one with HandleAllEvents is called for every
				// entity type.
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					try {
						le = loSubscriber.Handle.BeforeDelete(loSessionCallout, loObjectCallout, ref lsErrMessages);
					} catch {
						le = CalloutReturnValue.Continue;
					}
					// The first answer other than Continue ends the chain, and later subscribers
					// are not called.
					if (le != CalloutReturnValue.Continue) {
						break;
					}
				}
			}
			// Only Abort raises error 8471, naming the assembly of the subscriber that stopped the
			// chain. Abort can only come from the loop, so loSubscriber is set here. On Abort no
			// entity is assigned, so if RaiseError returns, null is returned; on any other answer
			// the context's entity is returned.
			if (le == CalloutReturnValue.Abort) {
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CALLOUT_INVOKE, "CCallout:BeforeDelete", new string[] {loSubscriber.Assembly, lsErrMessages});
			} else {
				loRetEntity = loObjectCallout.Entity;
			}

			return loRetEntity;
		}
		public void AfterDelete(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			string lsErrMessages = string.Empty;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			
			// Every matching subscriber is called, exceptions are discarded, and no result can
			// stop the action.
			foreach (CCalloutSubscriber loSubscriber in moSubscribers) {
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					try {
						loSubscriber.Handle.AfterDelete(loSessionCallout, loObjectCallout);
					} catch {
						
					}
				}
			}
		}
		public IEntity BeforeUpdate(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			IEntity loRetEntity = null;
			string lsErrMessages = string.Empty;
			CCalloutSubscriber loSubscriber = null;
			CalloutReturnValue le = CalloutReturnValue.Continue;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			foreach (object oSubscriber in moSubscribers) {
				loSubscriber = (CCalloutSubscriber)oSubscriber;
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					// Hands the subscriber record to handlers that need it. CCalloutQueueJobs
					// relies on this, because its AfterUpdate does nothing while its subscriber is
					// unset, and AfterUpdate here never sets it.
					if (loSubscriber.Handle is ISubscriberCtx) {
						(loSubscriber.Handle as ISubscriberCtx).Subscriber = loSubscriber;
					}
					try {
						// The same stop rules as BeforeDelete apply: a throw counts as Continue,
						// the first other answer ends the chain, and only Abort raises error 8471.
						le = loSubscriber.Handle.BeforeUpdate(loSessionCallout, loObjectCallout, ref lsErrMessages);
					} catch {
						le = CalloutReturnValue.Continue;
					}
					if (le != CalloutReturnValue.Continue) {
						break;
					}
				}
			}
			if (le == CalloutReturnValue.Abort) {
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CALLOUT_INVOKE, "CCallout:BeforeUpdate", new string[] {loSubscriber.Assembly, lsErrMessages});
			} else {
				loRetEntity = loObjectCallout.Entity;
			}

			return loRetEntity;
		}
		public void AfterUpdate(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			string lsErrMessages = string.Empty;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			
			foreach (CCalloutSubscriber loSubscriber in moSubscribers) {
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					// Without a filter, the subscriber is called on every matching update.
					if (loSubscriber.Filter == null) {
						try {
							loSubscriber.Handle.AfterUpdate(loSessionCallout, loObjectCallout);
						} catch {
							
						}
					} else {
						// A filter is honoured only when it is a CAttributeChangeExpression (what the
						// filter factory builds) and the entity tracks its changes; any other filter,
						// or an untracked entity, skips the subscriber. Example: a filter for status
						// changing to closed calls the handler only if the entity's change log holds
						// that change.
						if (loSubscriber.Filter is CAttributeChangeExpression && loEntity is IChangeTracker) {
							if (moFilterAnalyser.EvalAttributeChangeExp((dmsHelper.IComposite)loSubscriber.Filter, (IChangeTracker)loEntity)) {
								try {
									loSubscriber.Handle.AfterUpdate(loSessionCallout, loObjectCallout);
								} catch {
									
								}
							}
						}
					}
				}
			}
		}
		public IEntity BeforeCreate(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			IEntity loRetEntity = null;
			string lsErrMessages = string.Empty;
			CCalloutSubscriber loSubscriber = null;
			CalloutReturnValue le = CalloutReturnValue.Continue;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			foreach (object oSubscriber in moSubscribers) {
				loSubscriber = (CCalloutSubscriber)oSubscriber;
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					try {
						// The same stop rules as BeforeDelete apply.
						le = loSubscriber.Handle.BeforeCreate(loSessionCallout, loObjectCallout, ref lsErrMessages);
					} catch {
						le = CalloutReturnValue.Continue;
					}
					if (le != CalloutReturnValue.Continue) {
						break;
					}
				}
			}
			if (le == CalloutReturnValue.Abort) {
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CALLOUT_INVOKE, "CCallout:BeforeCreate", new string[] {loSubscriber.Assembly, lsErrMessages});
			} else {
				loRetEntity = loObjectCallout.Entity;
			}

			return loRetEntity;
		}
		public void AfterCreate(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutObjectContext loObjectCallout = null;
			string lsErrMessages = string.Empty;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutObjectContext();
			loObjectCallout.Init(loEntity, poDB);
			
			
			// As in AfterDelete, every match is called and failures are ignored.
			foreach (CCalloutSubscriber loSubscriber in moSubscribers) {
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					try {
						loSubscriber.Handle.AfterCreate(loSessionCallout, loObjectCallout);
					} catch {
						
					}
				}
			}
		}
		public IEntity BeforeSettype(CDB poDB, IEntity loEntity) {
			CCalloutContext loSessionCallout = null;
			CCalloutSetTypeContext loObjectCallout = null;
			IEntity loRetEntity = null;
			string lsErrMessages = string.Empty;
			CCalloutSubscriber loSubscriber = null;
			CalloutReturnValue le = CalloutReturnValue.Continue;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			// Before the change the object still has its own type code.
			loObjectCallout = new CCalloutSetTypeContext();
			loObjectCallout.Init(loEntity, poDB, loEntity.EntityTypeCode);
			
			foreach (object oSubscriber in moSubscribers) {
				loSubscriber = (CCalloutSubscriber)oSubscriber;
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == loEntity.EntityTypeCode) {
					try {
						// The set-type context is passed; otherwise the stop rules of
						// BeforeDelete apply.
						le = loSubscriber.Handle.BeforeSettype(loSessionCallout, loObjectCallout, ref lsErrMessages);
					} catch {
						le = CalloutReturnValue.Continue;
					}
					if (le != CalloutReturnValue.Continue) {
						break;
					}
				}
			}
			if (le == CalloutReturnValue.Abort) {
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CALLOUT_INVOKE, "CCallout:BeforeSettype", new string[] {loSubscriber.Assembly, lsErrMessages});
			} else {
				loRetEntity = loObjectCallout.Entity;
			}

			return loRetEntity;
		}
		public IEntity AfterSettype(CDB poDB, IEntity loEntity, int plChangeToETC) {
			CCalloutContext loSessionCallout = null;
			CCalloutSetTypeContext loObjectCallout = null;
			IEntity loRetEntity = null;
			string lsErrMessages = string.Empty;
			CCalloutSubscriber loSubscriber = null;
			CalloutReturnValue le = CalloutReturnValue.Continue;
			
			loSessionCallout = new CCalloutContext();
			loSessionCallout.Init(poDB);
			loObjectCallout = new CCalloutSetTypeContext();
			// Uses the set-type context, which carries the target type code plChangeToETC.
			loObjectCallout.Init(loEntity, poDB, plChangeToETC);
			
			
			foreach (object oSubscriber in moSubscribers) {
				loSubscriber = (CCalloutSubscriber)oSubscriber;
				// Matching uses the new type code rather than loEntity's current one. Unlike the
				// other after-methods, a subscriber can stop the chain here, and Abort raises
				// error 8471.
				if (loSubscriber.HandleAllEvents || loSubscriber.EntityTypeCode == plChangeToETC) {
					try {
						le = loSubscriber.Handle.AfterSettype(loSessionCallout, loObjectCallout, ref lsErrMessages);
					} catch {
						le = CalloutReturnValue.Continue;
					}
					if (le != CalloutReturnValue.Continue) {
						break;
					}
				}
			}
			if (le == CalloutReturnValue.Abort) {
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CALLOUT_INVOKE, "CCallout:AfterSettype", new string[] {loSubscriber.Assembly, lsErrMessages});
			} else {
				loRetEntity = loObjectCallout.Entity;
			}

			return loRetEntity;
		}
	}

}
