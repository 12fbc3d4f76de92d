/*
 * Names a table and attribute plus a find value and its replacement, passed as an IArguments
 * object, with a flag that marks multi-value picklists.
 */
using dmsHelper;

namespace renvevex;

internal class CUpdatePicklistArg : IArguments {
  private string msTableName = string.Empty;
  private string msAttributeName = string.Empty;
  private string msFind = string.Empty;
  private string msReplaceWith = string.Empty;
  /// <summary>
  /// Defaults to false, so a single-value picklist is assumed unless the flag is set.
  /// </summary>
  private bool mbIsMultiPicklist;

  public string TableName {
    get => this.msTableName;
    set => this.msTableName = value;
  }

  public string AttributeName {
    get => this.msAttributeName;
    set => this.msAttributeName = value;
  }

  public string Find {
    get => this.msFind;
    set => this.msFind = value;
  }

  public string ReplaceWith {
    get => this.msReplaceWith;
    set => this.msReplaceWith = value;
  }

  public bool IsMultiPicklist {
    get => this.mbIsMultiPicklist;
    set => this.mbIsMultiPicklist = value;
  }
}
