/*
 * Repeatedly lowers a weight threshold by contracting vertices through a BatchProcessor until it
 * stops changing. ProcessAll sizes the bit set A and runs rounds of GetMaxStaticVertex. Each round
 * pulls out available vertices whose weight is at most the threshold and contracts their weight
 * and distance lists. It then reinserts them, marks the contracted ones in A, and removes the A
 * members that pass BelongsToA while summing their weights into cutWeight. The list fields are
 * reused across rounds and emptied with SetCount(0).
 */
using System.Collections; 

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class IncrementalSolver : SolverBase
{
    private BitArray A = null;
	private BatchProcessor contractedGraph = new BatchProcessor();
	private IntList cutEdgesStart = new IntList();
	private IntList cutEdgesEnd = new IntList();
	private IntList contractedVertices = new IntList();
	private IntList newA = new IntList();

    public IncrementalSolver()
    {

    }

    /// <summary>
    /// Fills three parallel lists (weight, distance, vertex index) and removes each chosen vertex
    /// from availableVertices.
    /// </summary>
    private void ContractVertices(int currentWeight)
	{
		cutEdgesStart.SetCount(0);
		cutEdgesEnd.SetCount(0);
		contractedVertices.SetCount(0);
		for(int counter=0; counter<GetVertexCount(); counter++)
		{
			if( IsAvailableVertex(counter) && Weights.GetItem(counter)<=currentWeight )
			{
				cutEdgesStart.AddValue(Weights.GetItem(counter));
				cutEdgesEnd.AddValue(DistancesFromA.GetItem(counter));
				contractedVertices.AddValue(counter); 
				availableVertices.RemoveIndex(counter);
			}
		}			
	}

	private bool BelongsToA(int index)
	{
		int pos = availableVertices.BinaryFindValue(index);
		// True when index is absent from availableVertices, unmarked in A, or its distance is not
		// below the distance at position pos.
		return ( (pos==-1) || (!A[index]) || !( DistancesFromA.GetItem(index) < DistancesFromA.GetItem(pos) ) );
	}

	private void ContractVertices(IntList cuttingEdge)
	{
		for(int counter=0; counter<cuttingEdge.GetCount(); counter++)
		{
			int newVertex = cuttingEdge.GetItem(counter);
			if(BelongsToA(newVertex) && IsAvailableVertex(newVertex))
			{
				cutWeight += Weights.GetItem(newVertex);
				totalDistancesFromA += DistancesFromA.GetItem(newVertex);
				contractedEdges[newVertex] = true;
				availableVertices.RemoveIndex(newVertex);
			}				
		}			
	}

	private int GetMaxStaticVertex(int startvertex)
	{
		ContractVertices(startvertex);  
		// Returning startvertex unchanged ends the loop in ProcessAll.
		if( contractedVertices.GetCount()==0 )
			return startvertex; 
		
		contractedGraph.SetWeights(cutEdgesStart);
		contractedGraph.SetDistances(cutEdgesEnd);
		contractedGraph.SetVertexCount(contractedVertices.GetCount());
		contractedGraph.ContractGraph();
		newA.SetCount(0);
		cutWeight = 0;
		A.SetAll(false);
		for(int counter=0; counter<contractedGraph.GetVertexCount(); counter++) 
		{			
			int currentVertex = contractedVertices.GetItem(counter);
			// Every vertex removed by the first pass is made available again before the members of
			// newA are removed.
			availableVertices.InsertIndex(currentVertex);
			if(contractedGraph.IsContractedVertex(counter) )
			{
				newA.AddValue(currentVertex);
				A[currentVertex]=true;
			}
		}
		ContractVertices(newA); 
		// With startvertex 10 and newA weights 3 and 4, this returns 3.
		return startvertex - cutWeight;
	}

	protected override void ProcessAll()
	{
        A = new BitArray(GetVertexCount(), false);
		// Stops when a round returns its own input or a value of zero or less.
		for(int counter=GetStartVertex(), lastcounter=0; counter!=lastcounter && counter>0; lastcounter=counter, counter=GetMaxStaticVertex(counter));
    }
}
