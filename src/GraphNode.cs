/*
 * Generic graph node contract whose only member is its list of connected MainType values.
 */
using System.Collections.Generic;

public interface GraphNode<MainType> {
    List<MainType> connections { get; }
}
