/*
 * Holds a dense matrix of doubles, stored row-major in one flat array whose capacity only ever
 * grows. Reset sets the dimensions, reallocates only when rows times columns exceeds the current
 * capacity, and then zeroes the active region. The Set overloads that take arrays copy flat data
 * into the front of that buffer. Elm and the indexed Set address entries as row*ncols+col, so call
 * Reset before any element access, because dimensions start at zero over a one-element buffer.
 * WriteAscii and SaveAscii write the rows out as tab-separated text.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Matrix
{
    public int ncols;
    public int nrows;
    /// <summary>
    /// May be longer than nrows*ncols after a shrinking Reset; only the first nrows*ncols entries
    /// belong to the current matrix.
    /// </summary>
    public double[] data;
    
    public Matrix() {
        data = new double[1];	// 1x1 allocation
    }
    
    public virtual void Free() {
        data = null;
    }
    
    public virtual void Set(double[] _data) {
        Utils.Assert(_data.Length <= data.Length);
        // Copying starts at index 0 and leaves every entry past _data.Length unchanged.
        for (int i = 0; i < _data.Length; i++)
            data[i] = _data[i];
    }
    
    public virtual void Set(float[] _data) {
        Utils.Assert(_data.Length <= data.Length);
        for (int i = 0; i < _data.Length; i++)
            data[i] = _data[i];
    }
    
    public virtual void Zero() {
        for (int i = 0; i < nrows*ncols; i++)
            data[i] = 0;
    }
    
    // use this at level start to make sure we
    // have enough mem for max possible problem scale
    public virtual void Reset(int _nrows, int _ncols) {
        ncols = _ncols;
        nrows = _nrows;
        
        // Example: after Reset(3,4) the buffer holds 12, so Reset(2,5) needs 10 and reuses it,
        // while Reset(4,4) needs 16 and reallocates.
        if (ncols*nrows > data.Length) {
            Debug.Log("** Re-allocating matrix for " + nrows + " by " + ncols);
            data = new double[nrows*ncols];     // doesn't preserve what was in it
        }
        
        // Zero clears only the first nrows*ncols entries; stale values beyond them stay in the
        // buffer but are never indexed.
        Zero();
    }
    
    public virtual void Reset(double[] _data, int _ncols) {
        Utils.Assert(_data.Length % _ncols == 0);
        // The row count comes from the flat length, for example 12 values with _ncols 3 give 4
        // rows.
        Reset(_data.Length / _ncols, _ncols);
        Set(_data);
    }
    
    public virtual void Reset(float[] _data, int _ncols) {
        Utils.Assert(_data.Length % _ncols == 0);
        Reset(_data.Length / _ncols, _ncols);
        Set(_data);
    }
    
    public virtual int numRows() {
        return nrows;
    }
    
    public virtual int numCols() {
        return ncols;
    }
    
    /// <summary>
    /// Row-major: in a 4-column matrix, element (1,2) is data[6].
    /// </summary>
    public virtual double Elm(int row, int col) {
        // using a linear array for everything
        return data[row*ncols+col];
    }
    
    public virtual void Set(int row, int col, double val) {
        // using a linear array for everything
        data[row*ncols+col] = val;
    }
    
    public virtual double GetLastCol(int row) {
    	return Elm (row, ncols-1);
    }
    
    public virtual void WriteAscii(System.IO.StreamWriter sw) {
        for (int i = 0; i < numRows(); i++) {
            string cs = System.String.Empty;
            for (int j = 0; j < numCols(); j++)
                cs += Elm(i, j) + "\t";
            
            sw.WriteLine(cs);
        }
    }
    
    public virtual void SaveAscii(string path) {
        Debug.Log ("saving matrix to " + path);
        // StreamWriter on a path creates the file or overwrites an existing one.
        System.IO.StreamWriter tw = new System.IO.StreamWriter(path);
        WriteAscii(tw);
        tw.Flush();
        tw.Close();
    }
}
