/// <summary>
/// Lets an object append its own state to a shared SaveSerializer.
/// </summary>
public interface ISaveSerializable {
	void AppendSaveString(SaveSerializer serializer);
}
