/*
 * A serializable list of account records keyed by playfabId, with a flag that tracks whether the
 * list differs from what was last uploaded. Merge folds a downloaded list into the local one:
 * other accounts are added or replaced, while the current account keeps its local data and only
 * sets the flag. The flag is not saved with the list; NeedsUpload reads it and OnUploaded clears
 * it after a successful upload. Records are stored as copies and are kept sorted by kongs, highest
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////
// class CloudAccountRecords
/// <summary>
/// stores a list of account records
/// </summary>
[Serializable]
public class CloudAccountRecords{

    [Serializable]
    public class AccountRecord{

        [SerializeField]public string playfabId;
        [SerializeField]public string customId;
        [SerializeField]public string fbId;
        [SerializeField]public string name;
        [SerializeField]public int kongs;
        [SerializeField]public int coins;

        public AccountRecord(){

        }

        public AccountRecord(string playfabId, string customId){
            this.playfabId = playfabId;
            this.customId = customId;
        }

        public AccountRecord(string playfabId, string customId, string fbId, string name, int kongs, int coins){
            this.playfabId = playfabId;
            this.customId = customId;
            this.fbId = fbId;
            this.name = name;
            this.kongs = kongs;
            this.coins = coins;
        }

        public string GetPlayfabId(){
            return playfabId;
        }

        public string GetCustomId(){
            return customId;
        }

        public string GetFacebookId(){
            return fbId;
        }

        public string GetName(){
            return name;
        }

        public int GetCoins(){
            return coins;
        }

        public int GetKongs(){
            return kongs;
        }

        /// <summary>
        /// A record needs a non-empty customId to be restorable.
        /// </summary>
        internal bool IsValidForRestore(){
            return customId.NotNullOrEmpty();
        }

        internal bool IsLinkedToFacebook(){
            return fbId.NotNullOrEmpty();
        }

        internal void LinkFacebook(string facebookId, string name) {
            this.fbId = facebookId;
            this.name = name;
        }

        internal void UnLinkFacebook() {
            this.fbId = null;
            this.name = null;
        }

        /// <summary>
        /// A record with no playfabId counts as legacy; ClearInvalid drops exactly these records.
        /// </summary>
        internal bool IsLegacyAccount(){
            return playfabId.IsNullOrEmpty();
        }

        /// <summary>
        /// Compares all six fields, so a change to kongs, coins or the linked name alone makes two
        /// records differ.
        /// </summary>
        internal bool IsEqual(AccountRecord record){
            return  record.playfabId == this.playfabId && 
                    record.customId == this.customId && 
                    record.fbId == this.fbId && 
                    record.kongs == this.kongs &&
                    record.name == this.name &&
                    record.coins == this.coins;
        }

        internal void SetKongs(int i){
            kongs = i;
        }

        internal void SetCoins(int i){
            coins = i;
        }

        internal AccountRecord Copy(){
            return new AccountRecord(playfabId, customId, fbId, name, kongs, coins);
        }
    }

    [NonSerialized]bool m_changesSinceUpload = false;

    [SerializeField]public List<AccountRecord> records = new List<AccountRecord>(); 

    /// <summary>
    /// Looks up a record by playfabId and stops at the first match. It returns true only when the
    /// list changed: an existing differing record is replaced, or a new one is appended. An
    /// identical record returns false. Copies are stored, so later edits to the caller's record do
    /// not touch the list.
    /// </summary>
    internal bool AddAccount(AccountRecord record){
        for(int i = 0; i < records.Count; ++i){
            if(records[i].GetPlayfabId() == record.GetPlayfabId()){
                if(false == records[i].IsEqual(record)){
                    records[i] = record.Copy();  
                    return true;
                }
                return false;
            }
        }
        
        records.Add(record.Copy());
        return true;
    }

    internal bool HasAccounts(){
        return (records.Count > 0);
    }

    /// <summary>
    /// Selection sort, descending by kongs. Example: kongs [3,7,5]; pass 0 swaps 7 to the front
    /// giving [7,3,5], and pass 1 swaps 5 forward giving [7,5,3]. A tie keeps the earlier record in
    /// place because the test is strict.
    /// </summary>
    internal void SortRecords(){
        for(int a = 0; a < records.Count; ++a){
            AccountRecord current = records[a];
            int largestKongs = current.GetKongs();
            int ind = a;
            for(int b = a+1; b < records.Count; ++b){
                if(records[b].GetKongs() > largestKongs){
                    largestKongs = records[b].GetKongs();
                    ind = b;
                }
            }
            if(ind != a){
                records[a] = records[ind];
                records[ind] = current;
            }
        }
    }

    internal void ClearInvalid(){
        // Walking backwards keeps RemoveAt from shifting records that are still to be checked.
        for(int i = records.Count-1; i >= 0; --i){
            if(records[i].GetPlayfabId().IsNullOrEmpty()){
                records.RemoveAt(i);
            }
        }
    }

    internal void Merge(CloudAccountRecords updatedAccounts, AccountRecord currentAccount){

        ClearInvalid();

        // Both lists are cleaned first, so records with an empty playfabId are neither compared
        // nor added.
        if(updatedAccounts.NotNull() && updatedAccounts.HasAccounts()){
            updatedAccounts.ClearInvalid();

            for(int i = 0; i < updatedAccounts.records.Count; ++i){
                AccountRecord record = updatedAccounts.records[i];
                // Records for accounts other than the current one are merged in and mark the list
                // as changed only if AddAccount altered it. The current account's cloud record is
                // never copied over local data.
                if(currentAccount.IsNull() || record.GetPlayfabId() != currentAccount.GetPlayfabId()){
                    if(AddAccount(record)){
                        m_changesSinceUpload = true;
                    }
                }else if(currentAccount.NotNull() && !currentAccount.IsEqual(record)){
                    //in this case uput the local data to the cloud
                    m_changesSinceUpload = true;
                }
            }
        }else if(HasAccounts()){
            // When nothing usable was downloaded but local records exist, the cloud is treated as
            // out of date.
            m_changesSinceUpload = true;
        }
        SortRecords();
    }

    internal bool NeedsUpload(){
        return m_changesSinceUpload;
    }

    internal void OnUploaded(){
        m_changesSinceUpload = false;
    }

}
