/// <summary>
/// Implement with the object has tiers of optimization.
/// There should never be more than 3 tiers to limit abuse of switches.
/// Expect LowEndOptimization should be called, then Either HighEnd or MidEnd.
/// example: called in procedure below:
///		Awake() or Start()
///		LowEndOptimization()
///		(High|Mid)EndOptimization.
/// </summary>
public interface ITieredOptimization
{
	/// <summary>
	/// Expected order is LowEndOptimization first, then exactly one of MidEndOptimization or
	/// HighEndOptimization.
	/// </summary>
	void LowEndOptimization();
	void MidEndOptimization();
	void HighEndOptimization();
}
