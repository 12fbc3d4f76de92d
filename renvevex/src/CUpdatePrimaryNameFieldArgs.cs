/*
 * Identifies a table column by schema name together with an entity ID and entity type code, passed
 * as an IArguments object.
 */
using dmsHelper;

namespace renvevex;

internal class CUpdatePrimaryNameFieldArgs : IArguments {
  private string msTableSchemaName = string.Empty;
  private string msColumnSchemaName = string.Empty;
  /// <summary>
  /// Both integer IDs default to zero and the schema names to empty until set.
  /// </summary>
  private int miEntityID;
  private int miEntityTypeCode;

  public string TableSchemaName {
    get => this.msTableSchemaName;
    set => this.msTableSchemaName = value;
  }

  public int EntityTypeCode {
    get => this.miEntityTypeCode;
    set => this.miEntityTypeCode = value;
  }

  public string ColumnSchemaName {
    get => this.msColumnSchemaName;
    set => this.msColumnSchemaName = value;
  }

  public int EntityID {
    get => this.miEntityID;
    set => this.miEntityID = value;
  }
}
