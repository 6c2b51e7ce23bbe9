/*
 * Builds a depth-first spanning tree over GraphNode connections. One visited list is shared by the
 * whole build, so each node appears once. A node the evaluator rejects is not marked visited and
 * may be tried again from another parent. ToString prints one node per line, indented one tab per
 * depth.
 */
using System.Collections.Generic;

/*
 * A quick data structure to represent a 
 * spanning tree 
*/
public class SpanningTree<MainType> where MainType : GraphNode<MainType>{
	
	public List<SpanningTree<MainType>> children = new List<SpanningTree<MainType>>();
	public MainType data;	
	public SpanningTree<MainType> parent;
	
	public SpanningTree(MainType node) : this(node, new List<MainType>(), null, null){}	
	public SpanningTree(MainType node, AddToTreeEvaluator eval) : this(node, new List<MainType>(), null, eval){}
	
	SpanningTree (MainType node, List<MainType> visited, SpanningTree<MainType> parnt, AddToTreeEvaluator eval) {		
		
		parent = parnt;
		data = node;
		visited.Add(node);
		
		foreach(MainType n in node.connections){
			
			if(!visited.Contains(n)){
				
				if(eval == null || eval(n)){
					children.Add(new SpanningTree<MainType>(n, visited, this, eval));
				}
				
			}
		}			
	}		
	
	public override string ToString (){
		return ToString (0);
	}
	
	string ToString (int indent){
		
		string s = string.Empty;
		
		for(int i = 0; i < indent; i++){
			s +="\t";
		}
		
		s+=data.ToString() +"\n";
		
		foreach(SpanningTree<MainType> child in children){			
			s += child.ToString(indent + 1);
		}
		
		return s;
	}
	
	public delegate bool AddToTreeEvaluator(MainType node);
}

internal class SpanningTree{
}
