using System;
using System.Collections;
using System.Collections.Specialized;

namespace nordeVel;

/// <summary>
/// Collection of attachment rows
/// </summary>
[System.Reflection.DefaultMember("Item")]
public class CAttachments: IEnumerable {

	System.Collections.Specialized.OrderedDictionary mcolAttachments;

	internal CAttachments()
	{mcolAttachments = new System.Collections.Specialized.OrderedDictionary();
	} 

	///<Summary>
	///Adds new attachment to the attachments list
	///<Summary>
	public void Add(CAttachment poAttachment) {
		mcolAttachments.Add(Guid.NewGuid().ToString(), poAttachment);
	} 

	///<Summary>
	///Removes an attachement from the attachments list
	///<Summary>
	///<param name="psindexKey">Index of attachment to be removed</param>
	public void Remove(string psindexKey) {
		mcolAttachments.Remove(psindexKey.ToLower());
	} 

	///<Summary>
	///Gets the enumerator of attachments list
	///<Summary>
	public IEnumerator GetEnumerator() {
		return mcolAttachments.Values.GetEnumerator();                 
	} 

	///<Summary>
	///Gets the number of attachments
	///<Summary>
	public int Count {
		get { return mcolAttachments.Count; }
	} 

	///<Summary>
	///Checks if an attachment exists
	///<Summary>
	///<param name="psIndexKey">Key of attachment to verify existance</param>
	public bool Exist(string psIndexKey) {
		bool bExist = false;
		try {bExist = (CAttachment)mcolAttachments[psIndexKey] != null;
		} catch {bExist = false;}
		return bExist;
	} 

	///<Summary>
	///Checks if an attachment exists
	///<Summary>
	///<param name="piIndexKey">Index of attachment to verify existance</param>
	public bool Exist(int piIndexKey) {
		bool bExist = false;
		try {bExist = (CAttachment)mcolAttachments[piIndexKey] != null;
		} catch {bExist = false;}
		return bExist;
	} 

	/// <summary>
	/// Gets the specified attachement
	/// </summary>
	public CAttachment Item(string psIndexKey) {
		return (CAttachment)mcolAttachments[psIndexKey];
	}

	/// <summary>
	/// Gets the specified attachement
	/// </summary>
	public CAttachment Item(int piIndexKey) {
		return (CAttachment)mcolAttachments[piIndexKey];
	}
}
