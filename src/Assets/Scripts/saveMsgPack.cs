/*
 * Stores one object per type as MessagePack in the app's persistent data folder, one .dat file
 * named after the type; every method derives that path from T, so all of them act on the same
 * file.
 */
using System.IO;
using UnityEngine;
using MessagePack;
using MessagePack.Resolvers;

/// <summary>MessagePackでセーブデータをファイルに保存、読み込みする</summary>
/// <remarks>saveData、systemDataは属性なしなのでContractlessで全部のpublicフィールドを名前で保存する</remarks>
public static class saveMsgPack {
    static readonly MessagePackSerializerOptions options = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

    /// <summary>型の名前のファイル</summary>
    static string path<T>() {
        // Name omits the namespace, so two types with the same short name share one file.
        return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".dat");
    }

    public static void save<T>(T obj) {
        File.WriteAllBytes(path<T>(), MessagePackSerializer.Serialize(obj, options));
    }

    public static T load<T>() {
        // File.ReadAllBytes throws when the file is missing, so check hasFile first.
        return MessagePackSerializer.Deserialize<T>(File.ReadAllBytes(path<T>()), options);
    }

    public static bool hasFile<T>() {
        return File.Exists(path<T>());
    }

    /// <summary>ファイルごと削除</summary>
    public static void clearData<T>() {
        File.Delete(path<T>());
    }
}
