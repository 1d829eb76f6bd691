/*
 * Loads three brick configuration tables from protobuf files under the StreamingAssets Data folder
 * and serves their items by id. LoadAllData must run before any Get call, because each getter
 * reads straight from the loaded table.
 */
using UnityEngine;
using ClientCore;
using Alchemy;
using Object = UnityEngine.Object;
using ProtoBuf;
using System.IO;

public class LoadDataManager : Singleton<LoadDataManager>
{
    /// <summary>
    /// Each table stays null if its file is missing at load time.
    /// </summary>
    public comm_deploy.ITEM_SINGLEBRICK_ARRAY ItemSingleConfig;
    public comm_deploy.ITEM_DOUBLEBRICK_ARRAY ItemDoublekConfig;
    public comm_deploy.ITEM_MULTIBRICK_ARRAY ItemMultiConfig;

    public void LoadAllData()
    {
        ItemSingleConfig = ReadOneDataConfig<comm_deploy.ITEM_SINGLEBRICK_ARRAY>("item_singlebrick");
        ItemDoublekConfig = ReadOneDataConfig<comm_deploy.ITEM_DOUBLEBRICK_ARRAY>("item_doublebrick");
        ItemMultiConfig = ReadOneDataConfig<comm_deploy.ITEM_MULTIBRICK_ARRAY>("item_multibrick");

    }

    /// <summary>
    /// Deserializes the whole file as T with protobuf-net; a missing file yields default(T), which
    /// is null for these table types.
    /// </summary>
    private T ReadOneDataConfig<T>(string FileName)
    {
        FileStream fileStream = GetDataFileStream(FileName);
        if (fileStream != null)
        {
            T model = Serializer.Deserialize<T>(fileStream);
            fileStream.Close();
            return model;
        }
        return default(T);
    }

    private FileStream GetDataFileStream(string fileName)
    {
        string dataPath = GetDataConfigPath(fileName);
        if (File.Exists(dataPath))
        {
            FileStream file = new FileStream(dataPath, FileMode.Open, FileAccess.Read);
            return file;
        }
        return null;
    }
    private string GetDataConfigPath(string fileName)
    {
        // For "item_doublebrick" this gives streamingAssetsPath + "/Data/item_doublebrick.data".
        return Application.streamingAssetsPath + "/Data/" + fileName + ".data";
    }

    public comm_deploy.ITEM_SINGLEBRICK GetSingleConfig(int m_id)
    {
        // m_id goes straight to the items indexer with no check, so the table must have been
        // loaded and the id must exist in it.
        return ItemSingleConfig.items[m_id];
    }

    public comm_deploy.ITEM_DOUBLEBRICK GetDoubleConfig(int m_id)
    {
        return ItemDoublekConfig.items[m_id];
    }

    public comm_deploy.ITEM_MULTIBRICK GetMultiConfig(int m_id)
    {
        return ItemMultiConfig.items[m_id];
    }


}
