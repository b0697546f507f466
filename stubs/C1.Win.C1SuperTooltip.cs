// Stand-in for the outside C1.Win.C1SuperTooltip library: src/SampleLoader.cs imports its
// namespace and calls none of its members, so the namespace alone is declared here.
namespace C1.Win.C1SuperTooltip
{
}
