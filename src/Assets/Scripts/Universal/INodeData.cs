public interface INodeData
{
	int Type { get; }

	int GetId { get; }

	int GetVolume { get; }

	int GetStatus { get; }
}
